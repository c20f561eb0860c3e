/*
 * Declares a Dictionary type that maps each BoundsNode to an int.
 */
using UnityEngine;
using System.Collections.Generic;

public class DictNodePosition : Dictionary <BoundsNode, int>
{
}
