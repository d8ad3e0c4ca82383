/*
 * Shared state for follower characters: whom they follow and whether they act.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class NPC : MonoBehaviour
{
    public GameObject FollowTarget;
    public bool on;
}
