/*
 * Holds references to a shop grid's header text and image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopGridHelper : MonoBehaviour
{
    public Text HeaderText;
    public Image HeaderImage;
}
