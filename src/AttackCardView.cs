/*
 * Displays one played card as a reusable UI object: Recycle records its card and start position,
 * activates it and fills both images from the cache, and UnUseMe only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRel.TLMN
{
    public class AttackCardView : MonoBehaviour
    {
        public Image cardImg;
        public Image cardAvatar;
        public RectTransform rt;
        [HideInInspector]
        public CardInfo cardInfo;
        public Vector3 startPos;
        public void Recycle(GameManager gameManager, CardInfo cardInfo, Vector3 startPos)
        {
            this.startPos = startPos;
            this.cardInfo = cardInfo;
            gameObject.SetActive(true);
            // Needs the cache's InitMe to have run first.
            cardImg.sprite = gameManager.cacheManager.GetCardSprite(cardInfo.number, cardInfo.type);
            cardAvatar.sprite = gameManager.cacheManager.GetCardAvatarSprite(cardInfo.number);
        }
        public void UnUseMe()
        {
            gameObject.SetActive(false);
        }
    }
}
