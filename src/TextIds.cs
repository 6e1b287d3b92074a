/*
 * Declares an empty class with no fields, methods or constants.
 */
using UnityEngine;

public class TextIds {
  
}
