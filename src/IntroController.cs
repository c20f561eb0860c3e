/*
 * Drives the intro menu. Each frame it resets the three difficulty labels, puts arrows around the
 * stored one, and saves any newly pressed difficulty to PlayerPrefs "scenario". It enables the
 * level buttons up to the saved "level". When a button with a numeric name is pressed, it stores
 * that number as ShootAreaController.startingLevel, destroys BaseController.c's game object and
 * loads the scene for the chosen difficulty.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{

    GUIAElement buttonLow, buttonMedium, buttonHigh;
    public static string difficulty;
    public static string inputSeed = string.Empty;

    // Use this for initialization
    void Start()
    {
        buttonLow = GameObject.Find("ScSimple").GetComponent<GUIAElement>();
        buttonMedium = GameObject.Find("ScMedium").GetComponent<GUIAElement>();
        buttonHigh = GameObject.Find("ScHigh").GetComponent<GUIAElement>();



        difficulty = PlayerPrefs.GetString("scenario", "0");
        handleDifficulty();
    }

    /// <summary>
    /// Highlighting uses the value read before a press is applied, so a newly pressed difficulty
    /// gets its arrows only on the next frame, after it has been saved and read back.
    /// </summary>
    void handleDifficulty()
    {
        if (difficulty == "0")
        {
            buttonLow.text = "> Low <";
        }
        if (difficulty == "1")
        {
            buttonMedium.text = "> Medium <";

        }
        if (difficulty == "2")
        {
            buttonHigh.text = "> High <";
        }
        if (GUIAElement.pressedButton == "ScSimple") { difficulty = "0"; };
        if (GUIAElement.pressedButton == "ScMedium") { difficulty = "1"; };
        if (GUIAElement.pressedButton == "ScHigh") { difficulty = "2"; };
        PlayerPrefs.SetString("scenario", difficulty);

    }

    // Update is called once per frame
    void Update()
    {
        difficulty = PlayerPrefs.GetString("scenario", "0");
        int level = PlayerPrefs.GetInt("level", 0);

        buttonLow.text = "Low";
        buttonMedium.text = "Medium";
        buttonHigh.text = "High";

        Screen.showCursor = true;
        Screen.lockCursor = false;

        Transform parent = GameObject.Find("Levels").transform;
        // Buttons are found by child names "0" to "6" under Levels; with a saved level of 2,
        // buttons 0, 1 and 2 are enabled and 3 to 6 are not.
        for (int i = 0; i < 7; i++)
        {
            GUIAElement but = parent.Find(i.ToString()).GetComponentInChildren<GUIAElement>();
            but.buttonEnabled = (i <= level);
        }

        handleDifficulty();
        // Only a pressed button whose name parses as an integer starts a game. TryParse writes
        // straight into startingLevel and sets it to 0 when parsing fails.
        if (int.TryParse(GUIAElement.pressedButton, out ShootAreaController.startingLevel))
        {
            Destroy(BaseController.c.gameObject);
            if (difficulty == "0") Application.LoadLevel("fightTest2");
            if (difficulty == "1")
            {
                print("fightTest");
                Application.LoadLevel("fightTest");
            }
            if (difficulty == "2") Application.LoadLevel("fightTest3");
        }
    }
}
