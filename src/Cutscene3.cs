/*
 * Aims the camera at CameraPoint and, when Greg is set, turns him left and stands him still. It
 * then plays dialogue group 0 between one-second pauses.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cutscene3 : Cutscene
{
    public GameObject Greg;
    public override IEnumerator PlaySpecific()
    {
        SetCamToPoint();
        if (Greg != null) { 
            var gregAnimator = Greg.GetComponent<Animator>();
            gregAnimator.SetTrigger("Left");
            gregAnimator.SetBool("Stop", true);
        }

        yield return new WaitForSeconds(1);

        yield return PlayDialogue(0);
        yield return new WaitForSeconds(1);
    }
}
