using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stages a confrontation. Under half-second blackouts, the player and Greg are turned to face each
/// other, stopped and moved to their spots. Dialogue group 0 then plays and Choice is shown until
/// GameManager reports ChoiceMade. On Kill, the player swings, time briefly slows and Greg is
/// knocked aside, tinted red and tipped over; on Spare, group 1 plays and Greg is replaced by an
/// NPC spawned at his position. ChoiceMade is cleared at the end so the next choice starts unset.
/// </summary>
public class Cutscene4 : Cutscene
{
    public GameObject Greg;
    public GameObject GregSpot, PlayerSpot;

    public GameObject Choice;
    public GameObject GregNPC;
    public AudioClip KillAudio;
    public override IEnumerator PlaySpecific()
    {
        SetCamToPoint();
        PlayerController player = SmartSingleton<GameManager>.Instance.Player;


        var playerAnimator = player.GetComponent<Animator>();
        playerAnimator.SetTrigger("Right");
        playerAnimator.SetBool("Stop", true);
        var gregAnimator = Greg.GetComponent<Animator>();
        gregAnimator.SetTrigger("Left");
        gregAnimator.SetBool("Stop", true);

        yield return SmartSingleton<GameManager>.Instance.Blackout(true, .5f);
        Greg.transform.position = GregSpot.transform.position;
        player.transform.position = PlayerSpot.transform.position;
        yield return SmartSingleton<GameManager>.Instance.Blackout(false, .5f);

        yield return PlayDialogue(0);

        Choice.SetActive(true);

        // Polls once per frame. The body runs before the first check, so at least one frame
        // passes.
        do
        {
            yield return null;
        } while (!SmartSingleton<GameManager>.Instance.ChoiceMade);
        Choice.SetActive(false);
        Debug.Log(SmartSingleton<GameManager>.Instance.Kill ? "Kill" : "Spare");
        if (SmartSingleton<GameManager>.Instance.Kill)
        {
            Greg.GetComponent<Rigidbody2D>().freezeRotation = false;
            SmartSingleton<GameManager>.Instance.ApplyBoost(); player.Swing(Vector2.right);

            // fixedDeltaTime is scaled with timeScale so physics steps stay as frequent in real
            // time; for example, 0.02 becomes 0.001. WaitForSeconds counts scaled time, so the
            // 0.05 s wait lasts about 1 s of real time.
            var dt = Time.fixedDeltaTime;
            Time.timeScale = 0.05f;
            Time.fixedDeltaTime = dt * Time.timeScale;
            yield return new WaitForSeconds(.05f);
            Time.timeScale = 1f;
            Time.fixedDeltaTime = dt * Time.timeScale;
            SmartSingleton<GameManager>.Instance.GameAudio.PlayOneShot(KillAudio);
            Greg.GetComponent<Collider2D>().enabled = false;
            // Greg slides 3 units right over 1 s while rising 1 unit in 0.3 s. After the 0.4 s
            // wait he drops 1 unit over 0.6 s, tracing an arc while rotating to -90 degrees.
            Greg.transform.DOMoveX(Greg.transform.position.x + 3, 1f);
            Greg.transform.DOMoveY(Greg.transform.position.y + 1, 0.3f);
            Greg.transform.DORotate(new Vector3(0, 0, -90), 1f);

            var sprite = Greg.GetComponent<SpriteRenderer>();
            sprite.DOBlendableColor(Color.red, 0.3f);
            yield return new WaitForSeconds(.4f);
            Greg.transform.DOMoveY(Greg.transform.position.y - 1, 0.6f);
            sprite.DOBlendableColor(Color.white, 0.6f);



            yield return new WaitForSeconds(1f);
        }
        else
        {


            yield return PlayDialogue(1);
            SmartSingleton<GameManager>.Instance.SpawnNPC(Greg.transform.position);
            Destroy(Greg);
        }

        SmartSingleton<GameManager>.Instance.ChoiceMade = false;
    }
}
