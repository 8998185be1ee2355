/*
 * Holds one card as a rank index and a suit, with equality by both fields and a readable name
 * string.
 */
using UnityEngine;
namespace JalbeRel.TLMN
{
    [System.Serializable]
    public class CardInfo
    {
        public int number;
        public E_CardType type;

        public void InitMe(int number, E_CardType type)
        {
            this.number = number;
            this.type = type;
        }
        /// <summary>
        /// Throws if ci is null.
        /// </summary>
        public bool SameAs(CardInfo ci)
        {
            if (ci.number == number && ci.type == type)
            {
                return true;
            }
            return false;
        }
        public string ToViewName()
        {
            string typeStr = string.Empty;
            string number = string.Empty;
            switch (type)
            {
                // An unrecognised suit logs and leaves the suit part empty.
                case E_CardType.Bick: typeStr = "bich"; break;
                case E_CardType.Chuon: typeStr = "chuon"; break;
                case E_CardType.Ro: typeStr = "ro"; break;
                case E_CardType.Co: typeStr = "co"; break;
                default: Debug.LogError("GetCardTexture -> Unknow cardType:" + type); break;
            }
            // Ranks below 9 show as rank plus two, so rank 1 shows "3" and rank 8 shows "10";
            // higher ranks use the labels below.
            if (this.number < 9)
            {
                number = (this.number + 2).ToString();
            }
            else
            {
                // A rank outside these cases leaves the label empty without logging.
                switch (this.number)
                {
                    case 9:
                        number = "J";
                        break;
                    case 10:
                        number = "Q";
                        break;
                    case 11:
                        number = "K";
                        break;
                    case GameConfig.ACard:
                        number = "A";
                        break;
                    case GameConfig.PigCard:
                        number = "2";
                        break;
                }
            }
            // Example: rank 5 of suit Co gives "7_co_5_" followed by the suit's enum integer.
            return number + "_" + typeStr + "_" + this.number + "_" + (int)this.type;
        }
    }
}
