/*
 * Marker attribute that can only be placed on methods and carries no data.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class ExposeMethodAttribute : Attribute
{
}
