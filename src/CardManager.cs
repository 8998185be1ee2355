/*
 * Pairs a card's data with its optional on-screen view. InitMe creates a fresh CardInfo and clears
 * the view, so the stored name never includes a sprite name. SelectCard and DeSelectCard move and
 * animate the view, and DestroyMe tears everything down.
 */
using UnityEngine;
using UnityEngine.UI;
namespace JalbeRel.TLMN
{
    [System.Serializable]
    public class CardManager
    {
        [HideInInspector]
        public GameManager gameManager;
        public CardView view;
        public CardInfo cardInfo;
        public bool selected;
        public string name = string.Empty;
        public void InitMe(GameManager gameManager, CardInfo ci)
        {
            InitMe(gameManager, ci.number, ci.type);
        }
        public void InitMe(GameManager gameManager, int number, E_CardType type)
        {
            cardInfo = new CardInfo();
            cardInfo.InitMe(number, type);
            selected = false;
            this.gameManager = gameManager;
            view = null;
            name = ToViewName();
        }
        public void DestroyView()
        {
            selected = false;
            if (view != null)
            {
                GameObject.Destroy(view.gameObject);
                view = null;
            }
            name = string.Empty;
        }
        public string ToViewName()
        {
            string final = cardInfo.ToViewName();
            // Without a view or sprite, the name is the card's own; with one, the sprite name is
            // appended.
            if (view == null || view.cardImg == null || view.cardImg.sprite == null) return final;
            return final + "_" + view.cardImg.sprite.name;
        }
        public void SelectCard()
        {
            selected = true;
            // Raises the card 40 units above the hand line; this needs a view, or it throws
            // NullReferenceException.
            view.rt.localPosition = new Vector2(view.rt.localPosition.x, 40f);
            view.cardAnimator.enabled = true;
        }
        public void DeSelectCard()
        {
            selected = false;
            view.rt.localPosition = new Vector2(view.rt.localPosition.x, 0f);
            view.cardAnimator.enabled = false;
        }
        public bool SameAs(CardManager obj)
        {
            return cardInfo.SameAs(obj.cardInfo);
        }
        public void DestroyMe()
        {
            // DestroyView runs first because it still reads view; once cardInfo is cleared, SameAs
            // and ToViewName on this object throw.
            DestroyView();
            gameManager = null;
            cardInfo = null;
        }
    }
}
