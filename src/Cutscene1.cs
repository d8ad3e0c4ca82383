/*
 * Points the camera at the player, waits one second, then plays dialogue group 0.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cutscene1 : Cutscene
{
    public override IEnumerator PlaySpecific()
    {
        SetCamToPlayer();
        yield return new WaitForSeconds(1);

        yield return PlayDialogue(0);
    }
}
