/*
 * A component that gives an object one category from a fixed set. The static helpers compare
 * categories, and an object without a Tag matches none of them.
 */
using UnityEngine;
using MyBox;
using DG.Tweening;

public class Tag : MonoBehaviour
{
    public enum ObjectCategory
    {
        Player, Enemy, Bullet, Tilemap, Sword, NPC, Other
    }

    public ObjectCategory Category;

    public void ChangeTag(ObjectCategory newCategory) {
        Category = newCategory;
    }

    public static bool IsObjectCategory(GameObject go, ObjectCategory category) {
        Tag tag = go.GetComponent<Tag>();
        // An object without a Tag is treated as not matching any category.
        if (tag == null) {
            return false;
        }

        return category == tag.Category;
    }

    public static bool IsTagCategory(Tag t, ObjectCategory category) {
        return t.Category == category;
    }
}
