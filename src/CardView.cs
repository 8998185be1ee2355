/*
 * UI component for one card in hand: InitMe links it to its CardManager and loads both sprites,
 * and clicks are forwarded to whoever subscribed to onClickMe.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRel.TLMN
{
    public class CardView : MonoBehaviour
    {
        public CardManager cardManager;
        public Image cardImg;
        public Image cardAvatar;
        public Animator cardAnimator;
        public RectTransform rt;
        [field: HideInInspector]
        public event System.Action<CardView> onClickMe;
        /// <summary>
        /// The cardManager's gameManager and cardInfo must already be set.
        /// </summary>
        public void InitMe(CardManager cardManager)
        {
            this.cardManager = cardManager;
            ReloadTexture();
        }
        
        /// <summary>
        /// Can be called again to refresh the sprites after cardInfo changes; it needs the cache to
        /// be initialised.
        /// </summary>
        public void ReloadTexture()
        {
            cardImg.sprite = cardManager.gameManager.cacheManager.GetCardSprite(cardManager.cardInfo);
            cardAvatar.sprite = cardManager.gameManager.cacheManager.GetCardAvatarSprite(cardManager.cardInfo.number);
        }
        public void OnCardClick()
        {
            // With no subscriber, the click is only logged and dropped.
            if (onClickMe == null)
            {
                Debug.Log("onClickMe is null");
                return;
            }
            onClickMe.Invoke(this);
        }
    }
}
