/*
 * PropertyAttribute marker for fields. It holds no data of its own.
 */
using UnityEngine;

public class RequiredComponentAttribute : PropertyAttribute {
}
