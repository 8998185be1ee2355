/*
 * Summarises the cards currently on the table so that a new play can be checked against them.
 * ResetMe records the play type, the group size and the highest card, and ValidForAttack compares
 * a candidate summary against this one.
 */
using System.Collections.Generic;
using UnityEngine;
namespace JalbeRel.TLMN
{
    [System.Serializable]
    public class CurrentAttackInfo
    {
        /// <summary>
        /// -1 means no card yet; an empty list leaves it at -1 and the suit at None.
        /// </summary>
        public int cardNumberMax = -1;
        public E_CardType cardNumberType;
        public E_PlayingType playingType;
        public int duplicate;

        public void ResetMe(List<CardManager> lstSelectedCard, E_PlayingType playingType, int duplicate)
        {
            cardNumberMax = -1;
            cardNumberType = E_CardType.None;
            this.playingType = playingType;
            this.duplicate = duplicate; 
            // The type is the suit of the highest card: the highest number, then the highest suit.
            for(int i = 0; i < lstSelectedCard.Count; i++)
            {
                if(cardNumberMax < lstSelectedCard[i].cardInfo.number)
                {
                    cardNumberMax = lstSelectedCard[i].cardInfo.number;
                    cardNumberType = lstSelectedCard[i].cardInfo.type;
                }
                else if(cardNumberMax == lstSelectedCard[i].cardInfo.number && cardNumberType < lstSelectedCard[i].cardInfo.type)
                {
                    cardNumberType = lstSelectedCard[i].cardInfo.type;
                }
            }
        }
        public void ResetMe(List<CardManager> lstSelectedCard, E_PlayingType playingType)
        {
            ResetMe(lstSelectedCard, playingType, 1);
        }
        public void ResetForNewTurn()
        {
            cardNumberMax = -1;
            cardNumberType = E_CardType.None;
            playingType = E_PlayingType.None;
            duplicate = 0;
        }
        /// <summary>
        /// The argument is the challenging play and this is the one to beat. Both must match in
        /// duplicate and playingType; then a higher max rank wins, and on equal rank a later suit
        /// in enum order wins. Example: this has max 7 of suit Ro; a challenger with max 7 and a
        /// higher suit passes, and one with max 6 fails. An exact tie returns false.
        /// </summary>
        public bool ValidForAttack(CurrentAttackInfo currentAttackInfo)
        {
            if(currentAttackInfo.duplicate != duplicate)
            {
                return false;
            }
            if(currentAttackInfo.playingType != playingType)
            {
                return false;
            }
            if(currentAttackInfo.cardNumberMax < cardNumberMax)
            {
                return false;
            }
            if(currentAttackInfo.cardNumberMax > cardNumberMax)
            {
                return true;
            }
            if(currentAttackInfo.cardNumberType < cardNumberType)
            {
                return false;
            }
            if(currentAttackInfo.cardNumberType > cardNumberType)
            {
                return true;
            }
            return false;
        }
    }
}
