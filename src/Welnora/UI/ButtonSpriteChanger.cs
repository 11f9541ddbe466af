/*
 * ChangeSprites sets this object's Image to spriteDown and the Image on its child named "Image" to
 * spriteUp.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    public class ButtonSpriteChanger : MonoBehaviour
    {
        public Sprite spriteDown;
        public Sprite spriteUp;
        public void ChangeSprites()
        {

            Image image = GetComponent<Image>();
            image.sprite = this.spriteDown;
            Image imageIn = this.transform.FindChild("Image").GetComponent<Image>();
            imageIn.sprite = spriteUp;
        }
    }
}
