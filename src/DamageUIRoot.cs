/*
 * Forwards Finish to the ShowDamage in Root, which must be assigned.
 */
using UnityEngine;

public class DamageUIRoot : MonoBehaviour
{
    public ShowDamage Root;

    public void Finish()
    {
        Root.Finish();
    }
}
