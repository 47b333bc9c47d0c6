/*
 * Tiles this object's sprite across its own rendered area, then hides the original. A hidden
 * template object copies the sprite, colour, sorting order and material. Copies are laid out in
 * rows and columns from the object's position toward negative x and y, and parented to this
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class GroundTiler : MonoBehaviour
{
    public float gridX;
    public float gridY ;
    public int order;
    public Material diffuseMat;
    private SpriteRenderer sprite;

    private void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        // Divides the rendered size by the local scale to get the sprite's unscaled size.
        Vector2 spriteSize = new Vector2((sprite.bounds.size.x / transform.localScale.x), (sprite.bounds.size.y / transform.localScale.y));
        Vector3 newScale = Vector3.one;

        if (gridX != 0f)
        {
            // Tile width is chosen so gridX tiles span the bounds. For example, bounds of 10 with
            // local scale 5 give an unscaled width of 2. With a gridX of 4, each tile is 2.5 wide
            // and newScale.x is 1.25.
            float gridGoalX = sprite.bounds.size.x / gridX;
            newScale.x = (gridGoalX / spriteSize.x);
            spriteSize.x = gridGoalX;
        }
        
        if (gridY != 0f)
        {
            float gridGoalY = sprite.bounds.size.y / gridY;
            newScale.y = (gridGoalY / spriteSize.y);
            spriteSize.y = gridGoalY;
        }

        GameObject blank = new GameObject();
        SpriteRenderer clone = blank.AddComponent<SpriteRenderer>();

        blank.transform.position = transform.position;
        clone.sprite = sprite.sprite;
        clone.color = sprite.color;
        clone.sortingLayerName = "Background";
        clone.sortingOrder = order;
        clone.material = diffuseMat;

        // The loop runs while the offset is below the rounded bounds. Continuing the example,
        // x*2.5 < 10 gives 4 columns; with gridX 0 the step is 2, giving 5 columns.
        for (int y = 0; y * spriteSize.y < Mathf.Round(sprite.bounds.size.y); y++)
        {
            for (int x = 0; x * spriteSize.x < Mathf.Round(sprite.bounds.size.x); x++)
            {
                GameObject newDupe = Instantiate(blank);
                newDupe.transform.position = transform.position - new Vector3(spriteSize.x * x, spriteSize.y * y);
                newDupe.transform.localScale = newScale;
                newDupe.transform.parent = transform;
            }
        }

        // Once the template is destroyed and the original renderer disabled, only the copies
        // remain visible.
        Destroy(blank);
        sprite.enabled = false;
    }
}
