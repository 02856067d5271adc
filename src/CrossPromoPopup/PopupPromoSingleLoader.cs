using UnityEngine;
using UnityEngine.UI;

namespace CrossPromoPopup
{
    /// <summary>
    /// On the single promo popup prefab: shows PromoItem's image; a tap on it opens the item's store page.
    /// </summary>
    public class PopupPromoSingleLoader : MonoBehaviour
    {
        public Image PromoImage;
        public Button PromoButton;
        public Button CloseButton;

        /// <summary>
        /// Set by PopupUtil right after the popup is made, before its Start.
        /// </summary>
        public PromoItem PromoItem;

        void Start()
        {
            PromoImage.sprite = PromoItem.MyImageSprite;
            PromoButton.onClick.AddListener(() =>
            {
                Application.OpenURL(PromoItem.PromoUrl);
            });
            CloseButton.onClick.AddListener(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
