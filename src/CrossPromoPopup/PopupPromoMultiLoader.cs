using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CrossPromoPopup
{
    /// <summary>
    /// On the multi promo popup prefab: one entry (image and name) per item of PromoItems under ItemHolder;
    /// a tap on an entry opens that item's store page.
    /// </summary>
    public class PopupPromoMultiLoader : MonoBehaviour
    {
        public Transform ItemHolder;
        /// <summary>
        /// An entry: an Image and a Button, with a Text below it for the name.
        /// </summary>
        public GameObject ItemPrefab;
        public Button CloseButton;

        /// <summary>
        /// Set by PopupUtil right after the popup is made, before its Start.
        /// </summary>
        public List<PromoItem> PromoItems;

        void Start()
        {
            foreach (PromoItem promoItem in PromoItems)
            {
                GameObject item = Instantiate(ItemPrefab) as GameObject;
                item.name = promoItem.Name;
                item.transform.SetParent(ItemHolder, false);
                item.GetComponent<Image>().sprite = promoItem.MyImageSprite;
                item.GetComponentInChildren<Text>().text = promoItem.Name;
                item.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Application.OpenURL(promoItem.PromoUrl);
                });
            }
            CloseButton.onClick.AddListener(() =>
            {
                Destroy(gameObject);
            });
        }
    }
}
