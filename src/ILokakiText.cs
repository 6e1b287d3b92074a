/*
 * Contract with an UpdateText refresh hook and a RemoveInstance hook.
 */
using UnityEngine;


public interface ILokakiText
{
    void UpdateText();
    void RemoveInstance();
}
