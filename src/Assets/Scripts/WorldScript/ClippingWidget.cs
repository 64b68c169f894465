/*
 * Clips every RagePixelSprite below this object with clipShader, using a rectangle placed relative
 * to this object's position, and re-applies it whenever the object moves or updateClipping is set.
 */
using UnityEngine;

public class ClippingWidget : MonoBehaviour 
{
    public Shader clipShader;
    public Vector4 clipping;
    public bool updateClipping;
    Vector3 position;

    void Start()
    {
        RecurseClipping(gameObject);
        position = transform.position;
    }

    public void ApplyClipping()
    {
        RecurseClipping(gameObject);
    }

    void Update()
    { 
        if (transform.position != position) {
            position = transform.position;
            updateClipping = true;
        }
        if (updateClipping) {
            updateClipping = false;
            RecurseClipping(gameObject);
        }
    }

    /// <summary>
    /// Builds the rect as (left, bottom, right, top): position (10, 20) with clipping (0, 0, 50,
    /// 30) gives (10, 20, 60, 50). Each call swaps every sprite's material for a fresh copy and
    /// destroys the old one; children without a sprite are still searched.
    /// </summary>
    void RecurseClipping(GameObject go)
    {
        Vector4 adjustedClipping = new Vector4(transform.position.x + clipping.x, transform.position.y + clipping.y, 0, 0);
        adjustedClipping.z = adjustedClipping.x + clipping.z;
        adjustedClipping.w = adjustedClipping.y + clipping.w;
        foreach (Transform child in go.transform) {
            var childGO = child.gameObject;
            if (childGO.GetComponent<Renderer>() != null) {
                if (childGO.GetComponent<RagePixelSprite>() != null) {
                    childGO.GetComponent<RagePixelSprite>().useCustomMaterial = true;
                    Material previous = childGO.GetComponent<Renderer>().material;
                    childGO.GetComponent<Renderer>().material = GameObject.Instantiate(previous);
                    Destroy(previous);
                    childGO.GetComponent<Renderer>().material.shader = clipShader;
                    childGO.GetComponent<Renderer>().material.SetVector("_clipping", adjustedClipping);
                }
            }
            RecurseClipping(childGO);
        }
    }
}
