using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ending scene. Under a blackout, the player and each active NPC are turned right, stopped and
/// placed on fixed spots. The ending then depends on how many NPCs are active. With none, bad-end
/// music plays with groups 2 and 3 while the boss spot rotates and the player grows. With three,
/// good-end music plays with groups 0 and 4. With any other count, bad-end music plays with groups
/// 1 and 4 while the NPCs fade out.
/// </summary>
public class Cutscene5 : Cutscene
{
    public GameObject NPC1Spot, NPC2Spot, NPC3Spot, BossSpot, PlayerSpot;
    public AudioClip GoodEnd;
    public AudioClip BadEnd;
    public AudioClip DeathClip;

    public override IEnumerator PlaySpecific()
    {
        SetCamToPoint();
        yield return SmartSingleton<GameManager>.Instance.Blackout(true, .5f);

        // Spots match NPCs by list index: the first active NPC goes to NPC1Spot, the second to
        // NPC2Spot, the third to NPC3Spot.
        List<GameObject> spots = new List<GameObject>() { NPC1Spot, NPC2Spot, NPC3Spot };
        PlayerController player = SmartSingleton<GameManager>.Instance.Player;
        var playerAnimator = player.GetComponent<Animator>();
        playerAnimator.SetTrigger("Right");
        playerAnimator.SetBool("Stop", true);

        var npcs = SmartSingleton<GameManager>.Instance.activeNPCs;
        for (int i = 0; i < npcs.Count; i++)
        {
            var npcAnimator = npcs[i].GetComponent<Animator>();
            npcAnimator.SetTrigger("Right");
            npcAnimator.SetBool("Stop", true);
            npcs[i].transform.position = spots[i].transform.position;
        }
        player.transform.position = PlayerSpot.transform.position;
        
        yield return SmartSingleton<GameManager>.Instance.Blackout(false, .5f);

        switch (npcs.Count)
        {
            case 0:
                SmartSingleton<GameManager>.Instance.GameAudio.clip = BadEnd;
                SmartSingleton<GameManager>.Instance.GameAudio.volume = 1.5f;
                SmartSingleton<GameManager>.Instance.GameAudio.Play();
                yield return PlayDialogue(2);
                BossSpot.transform.DORotate(Vector3.forward * -90, 1f);
                yield return new WaitForSeconds(3f);
                SmartSingleton<GameManager>.Instance.GameAudio.PlayOneShot(DeathClip);
                player.transform.DOScale(1.5f, 1f);
                yield return new WaitForSeconds(2f);
                yield return PlayDialogue(3);
                break;
            case 3:
                SmartSingleton<GameManager>.Instance.GameAudio.clip = GoodEnd;
                SmartSingleton<GameManager>.Instance.GameAudio.Play();
                yield return PlayDialogue(0);
                yield return new WaitForSeconds(2f);
                yield return PlayDialogue(4);
                break;
            default:
                SmartSingleton<GameManager>.Instance.GameAudio.clip = BadEnd;
                SmartSingleton<GameManager>.Instance.GameAudio.volume = 1.5f;
                SmartSingleton<GameManager>.Instance.GameAudio.Play();
                yield return PlayDialogue(1);
                foreach (var item in npcs)
                {
                    item.GetComponent<SpriteRenderer>().DOFade(0, 1f);
                }
                BossSpot.transform.DORotate(Vector3.forward * -90, 1f);
                SmartSingleton<GameManager>.Instance.GameAudio.PlayOneShot(DeathClip);
                yield return new WaitForSeconds(3f);
                yield return PlayDialogue(4);


                break;
        }

        // Undoes the 1.5 scale from the zero-NPC ending, whose 1 s tween had a 2 s wait to finish.
        player.transform.localScale = Vector3.one;
    }
}
