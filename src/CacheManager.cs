/*
 * Builds two sprite lookup tables once and serves them to card views. InitMe must run before any
 * Get call. For each rank 1–13 it finds the avatar sprite, then the card sprite for each suit 1–4,
 * by matching names in the two inspector lists against names built by the two name helpers. Rank
 * and suit numbers become string keys, and the getters rebuild the same keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalbeRel.TLMN
{
    public class CacheManager : MonoBehaviour
    {
        [HideInInspector]
        public GameManager gameManager;
        public GameObject cardViewPrefab;
        public Dictionary<string, Sprite> cardSprites;
        public List<Sprite> lstCardSprite;
        public Dictionary<string, Sprite> cardAvatarSprite;
        public List<Sprite> lstCardAvatarSprite;

        public void InitMe(GameManager gameManager)
        {
            this.gameManager = gameManager;
            // Fresh dictionaries are made here, so calling InitMe again replaces the tables rather
            // than throwing on duplicate keys.
            cardSprites = new Dictionary<string, Sprite>();
            cardAvatarSprite = new Dictionary<string, Sprite>();
            string textureName = string.Empty;
            Sprite sp = null;
            for (int i = 1; i <= 13; i++)
            {
                textureName = GetCardAvatarTextureName(i);
                sp = null;
                // Linear search with no break, so if two sprites share a name the last one in the
                // list wins.
                for (int a = 0; a < lstCardAvatarSprite.Count; a++)
                {
                    if (lstCardAvatarSprite[a].name == textureName)
                    {
                        sp = lstCardAvatarSprite[a];
                    }
                }
                // A missing sprite is only logged and null is still stored, so later lookups
                // return null instead of throwing.
                if (sp == null)
                {
                    Debug.LogError("=======> sp is null");
                }
                cardAvatarSprite.Add(i.ToString(), sp);
                for (int j = 1; j <= 4; j++)
                {
                    textureName = GetCardTextureName(i, j);
                    sp = null;
                    for (int b = 0; b < lstCardSprite.Count; b++)
                    {
                        if (lstCardSprite[b].name == textureName)
                        {
                            sp = lstCardSprite[b];
                        }
                    }
                    if (sp == null)
                    {
                        Debug.LogError("=======> sp is null");
                    }
                    // The key is rank, underscore, suit; rank 5 with suit 2 gives "5_2".
                    cardSprites.Add(i + "_" + j, sp);
                }
            }
        }
        /// <summary>
        /// Builds a sprite name as suit letter plus number, with ranks shifted: rank 5 with suit 2
        /// gives "c" + "6" = "c6", ACard gives "13" and PigCard gives "1". Out-of-range input logs
        /// and returns an empty string.
        /// </summary>
        string GetCardTextureName(int cardNumber, int cardType)
        {
            if (cardNumber < 1 || cardNumber > 13)
            {
                Debug.LogError("GetCardTexture -> cardNumber invalid:" + cardNumber);
                return string.Empty;
            }
            if (cardType < 1 || cardType > 4)
            {
                Debug.LogError("GetCardTexture -> cardType invalid:" + cardType);
                return string.Empty;
            }
            string typeStr = string.Empty;
            string number = string.Empty;
            switch (cardType)
            {
                case 1: typeStr = "d"; break;
                case 2: typeStr = "c"; break;
                case 3: typeStr = "b"; break;
                case 4: typeStr = "a"; break;
                default: Debug.LogError("GetCardTexture -> Unknow cardType:" + cardType); break;
            }
            if (cardNumber == GameConfig.ACard)
            {
                number = "13";
            }
            else if (cardNumber == GameConfig.PigCard)
            {
                number = "1";
            }
            else
            {
                number = (cardNumber + 1).ToString();
            }
            return typeStr + number;
        }
        public Sprite GetCardSprite(CardInfo ci)
        {
            return GetCardSprite(ci.number, ci.type);
        }
        public Sprite GetCardSprite(int cardNumber, E_CardType cardType)
        {
            // The enum's integer value must equal the 1–4 suit index used in InitMe, or the
            // dictionary throws KeyNotFoundException.
            return cardSprites[cardNumber + "_" + (int)cardType];
        }
        /// <summary>
        /// Uses the same number mapping as GetCardTextureName without the suit letter, so rank 5
        /// gives "6".
        /// </summary>
        string GetCardAvatarTextureName(int cardNumber)
        {
            if (cardNumber < 1 || cardNumber > 13)
            {
                Debug.LogError("GetCardTexture -> cardNumber invalid:" + cardNumber);
                return string.Empty;
            }
            string number = string.Empty;
            if (cardNumber == GameConfig.ACard)
            {
                number = "13";
            }
            else if (cardNumber == GameConfig.PigCard)
            {
                number = "1";
            }
            else
            {
                number = (cardNumber + 1).ToString();
            }
            return number;
        }
        public Sprite GetCardAvatarSprite(int cardNumber)
        {
            // Throws KeyNotFoundException for ranks outside 1–13.
            return cardAvatarSprite[cardNumber.ToString()];
        }
    }
}
