/*
 * Declares an empty class with no fields, properties or methods.
 */
using UnityEngine;
using Holoville.HOTween;

public class Globals
{
}
