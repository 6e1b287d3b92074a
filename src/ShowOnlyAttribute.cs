/*
 * Empty PropertyAttribute marker for serialized fields, carrying no data of its own.
 */
using UnityEngine;

public class ShowOnlyAttribute : PropertyAttribute
{
}
