/*
 * A unit whose OnAction ignores every button.
 */
using UnityEngine;
using UnityEngine.UI;


public class Warrior : LocalUnit
{
    public override void OnAction(Button button)
    {
    }

}
