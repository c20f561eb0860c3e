/*
 * Holds the level scripts and the static state that their hooks share. returnLevelsData builds
 * seven EnemyCreationDataSeq chains of messages, spawns, waits and callbacks. ShootAreaController
 * calls afterCreation with each aircraft it creates. In level 7, SpotOperation delegates swap that
 * hook so it first records the friend aircraft and then gives later aircraft the friend as their
 * route target. checkForFriends iterators placed between waves watch the team sizes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelData
{
    public delegate void AfterCreation(Transform t);
    public static AfterCreation afterCreation;
    public static Transform lastCreatedElements;
    public static Transform help_target;
    public static float initalEnergy;

    /// <summary>
    /// This is an iterator, so nothing in its body runs when checkForFriends() is called in
    /// returnLevelsData; it runs only when the sequence enumerates it. By then help_target has been
    /// set by the level 7 hook.
    /// </summary>
    public static IEnumerable checkForFriends()
    {

        // Each run adds the stored starting energy again; a friend created with 100 energy gains
        // 100 at the start of every check.
        help_target.GetComponent<ObjGameBase>().energy += initalEnergy;
        // If team 0 already has exactly one member, the iterator ends at once and skips the
        // message and destruction path.
        if (ObjGameBase.playersPerTeam[0].Count == 1) yield break;
        // Each pass yields once, so the check repeats every time the caller resumes it, until team
        // 0 is down to one member or team 1 is empty.
        while (true)
        {
            if (ObjGameBase.playersPerTeam[0].Count == 1) break;
            if (ObjGameBase.playersPerTeam[1].Count == 0)
            {
                Debug.Log("Break"); break;
            }
            yield return 0;
        }
        // This case shows the message, loops until w.wait(3) returns true, and then checks the
        // count again, so a change during the wait cancels the destruction.
        if (ObjGameBase.playersPerTeam[0].Count == 1)
        {
            InPlayMovingUpInfo.showMovingUpInfoDelayed("Sorry your fiend has been destryed", false, 2);
            WaitFor w = new WaitFor();
            while (!w.wait(3))
            {
                yield return 0;
            }
            if (ObjGameBase.playersPerTeam[0].Count == 1)
            {
                // With exactly one entry, the first key from the enumerator is the only team 0
                // member. Its energy is zeroed before forceDestruction.
                IEnumerator<ObjGameBase> keysE = ObjGameBase.playersPerTeam[0].Keys.GetEnumerator();
                keysE.MoveNext();
                keysE.Current.energy = 0;
                keysE.Current.forceDestruction(DestructionType.normal);
            }
        }

    }

    /// <summary>
    /// Each level is a new EnemyCreationDataSeq filled by chained add calls. The overloads take a
    /// message, an object type with optional numbers, a full EnemyCreationData, a SpotOperation, or
    /// an IEnumerable.
    /// </summary>
    public static EnemyCreationDataSeq[] returnLevelsData()
    {
        ObjectToCreateType none = ObjectToCreateType.noObject;
        // The speed notes in levels 1 to 4 match ShootAreaController.CreateObjectCoroutine. It
        // multiplies maxCartSpeed by 0.25, 0.5 and 0.75 for currentLevel 0, 1 and 2 and subtracts
        // 3 for any higher value.
        EnemyCreationDataSeq lev1 = new EnemyCreationDataSeq(1, "Level 1");
        lev1
            .add("Enemies at 1/4 of full speed", none)
            .add("1 Simple Airplane", ObjectToCreateType.NormalEnemyAirplan_noTarget)
            .add("40 Seconds before next one")
            .add("20 Seconds before next one")
            .add("2 Simple Airplane", ObjectToCreateType.NormalEnemyAirplan_noTarget, 2, 1)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
            .add("Prepare", 2)
            .add("This one will try to shoot to you", none)
            .add("Arriving", ObjectToCreateType.NormalEnemyAirplan)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);
        EnemyCreationDataSeq lev2 = new EnemyCreationDataSeq(1, "Level 2");
        lev2
            .add("Enemies at 1/2 of full speed", none)
            .add("1 Enemy", ObjectToCreateType.NormalEnemyAirplan)
            .add("40 Seconds before next one")
            .add("1 more enemy", ObjectToCreateType.NormalEnemyAirplan)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add("2 more enemies", ObjectToCreateType.NormalEnemyAirplan, 2, 1)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);
        EnemyCreationDataSeq lev3 = new EnemyCreationDataSeq(1, "Level 3");
        lev3
            .add("Enemies at 3/4 of full speed", none)
            .add("Another new weapon", ObjectToCreateType.AmmoForHeavyGun)
            .add("It will help you")
            .add(new EnemyCreationData("The big one", ObjectToCreateType.ShildedEnemyAirplane, 1, 30))
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add("3 more enemies", ObjectToCreateType.NormalEnemyAirplan, 2, 1)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add("2 more enemies", ObjectToCreateType.NormalEnemyAirplan, 2, 1)
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);
        EnemyCreationDataSeq lev4 = new EnemyCreationDataSeq(1, "Level 4");
        lev4
            .add("Enemies at full speed", none)
            .add("1 more weapon")
            .add(new EnemyCreationData("1 Ammo For Rokets !", ObjectToCreateType.AmmoForRockets, 1, 10))
            .add("Bring it! Follow the spot")
            .add(new EnemyCreationData("3 more enemies", ObjectToCreateType.NormalEnemyAirplan, 3, 20))
            .add(ObjectToCreateType.WaitForEnemyNumber, 1, 2)
            .add(new EnemyCreationData("3 more enemies", ObjectToCreateType.NormalEnemyAirplan, 3, 1))
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add(ObjectToCreateType.WaitForEnemyNumber, 2, 2)
            .add(new EnemyCreationData("1 Ammo For High Speed Gun", ObjectToCreateType.AmmoForHSpeedBullets, 1, 10))
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);
        EnemyCreationDataSeq lev5 = new EnemyCreationDataSeq(1, "Level 5");
        lev5
            .add("1 more weapon")
            .add(new EnemyCreationData("Laser!", ObjectToCreateType.AmmoForLaser, 1, 10))
            .add(new EnemyCreationData("2 more enemies", ObjectToCreateType.NormalEnemyAirplan, 2, 20))
            .add(ObjectToCreateType.WaitForEnemyNumber, 1, 2)
            .add(new EnemyCreationData("1 more enemy", ObjectToCreateType.NormalEnemyAirplan, 1, 20))
            .add(ObjectToCreateType.WaitForEnemyNumber, 1, 2)
            .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
            .add(new EnemyCreationData("Laser!", ObjectToCreateType.AmmoForLaser, 1, 10))
            .add(new EnemyCreationData("Another big one", ObjectToCreateType.ShildedEnemyAirplane, 1, 1))
            .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);

        EnemyCreationDataSeq lev6 = new EnemyCreationDataSeq(1, "Level 6");
        lev6
           .add("1 Enemy", ObjectToCreateType.NormalEnemyAirplan)
           .add("40 Seconds before next one")
           .add("1 more enemy", ObjectToCreateType.NormalEnemyAirplan)
           .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
           .add("Some energy", ObjectToCreateType.EnergyRecharge, 1, 2)
           .add("2 more enemies", ObjectToCreateType.NormalEnemyAirplan, 2, 1)
           .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2);

        EnemyCreationDataSeq lev7 = new EnemyCreationDataSeq(1, "Level 7");
        lev7
           .add(string.Empty, none, 2)
           .add(new EnemyCreationData.SpotOperation(delegate ()
           {
               // Assigning afterCreation replaces any earlier hook instead of adding to it. This
               // one stores the created object's "aircraft" child as help_target and its
               // ObjGameBase energy as initalEnergy, which checkForFriends later adds back.
               afterCreation = delegate (Transform t)
               {
                   help_target = t.Find("aircraft");
                   initalEnergy = help_target.GetComponentInChildren<ObjGameBase>().energy;

               };
           }))
           .add("Protect your friend")
           .add(string.Empty, ObjectToCreateType.ShildedFriendAirplane_noTarget, 1, 3)
           .add(new EnemyCreationData.SpotOperation(delegate ()
           {
               // Replaces the previous hook, so help_target stays fixed from here on. Each
               // aircraft created afterwards has its AirCraftRouteToDest target set to the
               // ObjGameBase under help_target.
               afterCreation = delegate (Transform t)
               {
                   AirCraftRouteToDest contr = t.GetComponentInChildren<AirCraftRouteToDest>();
                   contr.target = help_target.GetComponentInChildren<ObjGameBase>();
               };
           }))
           .add("1 enemy", ObjectToCreateType.NormalEnemyAirplan_noTarget, 1, 4)
           .add(checkForFriends())
           .add("Now 2 enemies", none)
           .add(string.Empty, ObjectToCreateType.NormalEnemyAirplan_noTarget, 2, 4)
           .add(checkForFriends())
           .add("Now 3 enemies", none)
           .add(string.Empty, ObjectToCreateType.NormalEnemyAirplan_noTarget, 3, 4)
           .add(checkForFriends())
           .add(new EnemyCreationData.SpotOperation(delegate ()
           {
               // Clears the hook so later creations are left alone, then zeroes and destroys every
               // team 0 member except the first one the dictionary enumerates.
               afterCreation = null;
               int cc = 0;
               foreach (KeyValuePair<ObjGameBase, bool> keyval in ObjGameBase.playersPerTeam[0])
               {
                   if (cc == 0)
                   { cc++; }
                   else
                   {
                       keyval.Key.energy = 0;
                       keyval.Key.forceDestruction(DestructionType.normal);
                   }
               }
           }))
           .add(ObjectToCreateType.WaitForEnemyNumber, 0, 2)
            ;


        // Array order is level order, with index 0 holding "Level 1".
        return new EnemyCreationDataSeq[] { lev1, lev2, lev3, lev4, lev5, lev6, lev7 };
    }
}
