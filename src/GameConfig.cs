/*
 * Shared rank indices for the ace and the card shown as "2".
 */
using UnityEngine;
namespace JalbeRel.TLMN
{
    public class GameConfig
    {
        public const int PigCard = 13;
        public const int ACard = 12;
        public const string cardTexturePath = "Cards/";
    }
}
