/*
 * Aims the camera at CameraPoint and plays dialogue group 0. It then makes the Wizard vanish with
 * a sound, a magenta tint and a fade, and plays group 1.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cutscene2 : Cutscene
{
    public SpriteRenderer Wizard;
    public override IEnumerator PlaySpecific()
    {
        SetCamToPoint();
        yield return new WaitForSeconds(1);

        yield return PlayDialogue(0);

        yield return new WaitForSeconds(.5f);
        audioSource.PlayOneShot(audioSource.clip);
        Wizard.DOBlendableColor(Color.magenta, 1f);
        yield return new WaitForSeconds(.5f);
        Wizard.DOFade(0, 1f);
        // This wait outlasts the 1 s fade, so the Wizard is gone before the second group.
        yield return new WaitForSeconds(1.5f);



        yield return PlayDialogue(1);
    }
}
