/*
 * Looks up components of a given type, either under a parent transform or across the scene,
 * optionally keeping only those whose object name equals or begins with a given string. Each
 * filtered search counts matches first, then fills an array of exactly that size in a second pass.
 * FillDictionaryWithComponents maps every component of one type under a transform to a single
 * value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Utils2<T> where T : Component {
    public static T[] findObject(string name, Transform parent, bool includeInactive, bool stratsWith) {
        T[] res;
        if (parent != null) {
            Component[] components = parent.GetComponentsInChildren(typeof(T), includeInactive);
            int i;
            int c = 0;
            if (name != null) {
                for (i = 1; i < components.Length; i++) {
                    if (!stratsWith) {
                        if (components[i].transform.name == name) {
                            c++;
                        }
                    }
                    else {
                        // Prefix match: the name must contain the string starting at index 0.
                        if (components[i].transform.name.IndexOf(name) == 0) {
                            c++;
                        }
                    }
                }

                // Sized from the count pass; both passes must apply the same test or the fill
                // overruns or leaves null slots.
                res = new T[c];
                c = 0;

                // Starts at 1 to skip the parent's own component, as the count above does.
                for (i = 1; i < components.Length; i++) {
                    if (!stratsWith) {
                        if (components[i].transform.name != name) {
                            continue;
                        }
                    }
                    else if (components[i].transform.name.IndexOf(name) != 0) {
                        continue;
                    }
                    res[c++] = (T)components[i];
                }
            }
            else {
                // An empty parent result gives an empty array.
                res = new T[Math.Max(components.Length - 1, 0)];
                // Shifts each child down one slot so index 0 of the result is the first child
                // component.
                for (i = 1; i < components.Length; i++) {
                    res[i - 1] = (T)components[i];
                }
            }
            return res;
        }
        // Without a parent the search is scene-wide; includeInactive and the prefix flag are not
        // consulted here and names must match exactly.
        UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(T));
        if (objs == null) {
            UnityEngine.MonoBehaviour.print("no obj found " + typeof(T));
        }
        Component comp;
        if (name != null) {
            int i = 0;
            int c = 0;
            for (i = 0; i < objs.Length; i++) {
                comp = objs[i] as Component;
                if (comp.transform.name == name) {
                    c++;
                }
            }
            res = new T[c];
            c = 0;
            for (i = 0; i < objs.Length; i++) {
                comp = objs[i] as Component;
                if (comp.transform.name != name) {
                    continue;
                }
                res[c++] = (T)comp;
            }
        }
        else {
            res = new T[objs.Length];
            for (int i = 0; i < objs.Length; i++) {
                comp = objs[i] as Component;
                res[i] = (T)comp;
            }
        }
        return res;
    }
}

public class FillDictionaryWithComponents<A, B> where A : Component where B : Behaviour {
    /// <summary>
    /// Existing entries for a found component are overwritten, and with this overload Unity skips
    /// components on inactive objects.
    /// </summary>
    public static void doOp(Dictionary<A, B> d, Transform t, B objToFill) {
        Component[] comps = t.GetComponentsInChildren(typeof(A));
        foreach (var c in comps) {
            A asC = (A)c;
            d[asC] = objToFill;
        }
    }
}
