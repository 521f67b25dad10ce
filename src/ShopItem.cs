/*
 * Component that tags a shop entry with an avatar id and a sprite.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public int id { get; set; }
    public UnityEngine.Sprite sprite { get; set; }
}
