using UnityEngine;

public class TargetTurner : MonoBehaviour
{
    public bool FullAround;
    public float SpriteRotationOffset;
    public bool RightOriented = true;

    public bool On = true;

    public GameObject Target;

    private bool lastOrientation;

    // Start is called before the first frame update
    void Start()
    {
        lastOrientation = true;
    }

    public void Toggle(bool toggle) {
        On = toggle;
    }

    public void SetTarget(GameObject target) {
        Target = target;
    }

    public void TurnToTarget() {
        if (Target == null) return;

        // if the object should just turn left or right
        if (!FullAround) {
            // True when the target lies to the right; equal x counts as left. RightOriented false
            // inverts this for sprites drawn facing left.
            bool newOrientation = Mathf.Sign(transform.position.x - Target.transform.position.x) < 0;
            newOrientation = RightOriented ? newOrientation : !newOrientation;
            if (newOrientation != lastOrientation) {
                lastOrientation = newOrientation;
                var s = gameObject.transform.localScale;
                // Negates the scale only on a change, so it toggles. lastOrientation starts true,
                // which assumes the sprite begins unflipped.
                gameObject.transform.localScale = new Vector3(-s.x, s.y, s.z);
            }
        } else {
            // just rotated towards it
            var direction = (Target.transform.position - transform.position).normalized;
            // A target straight above gives 90 degrees plus SpriteRotationOffset.
            var rotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + SpriteRotationOffset;
            transform.localEulerAngles = new Vector3(0, 0, rotation);
        }
    }

    private void Update() {
        if (On) {
            TurnToTarget();
        }
    }
}
