/*
 * Checks the game's rules by calling GameManager directly on cards made with Card: how a pick is
 * classed, when one attack beats another, how the computer groups a hand, sprite lookup and the
 * horizontal layout. Other tests deal fixed hands and check turn order and the computer's answer
 * to a run. Each test has its own scene from SceneTest.
 */
using System.Collections.Generic;
using System.Linq;
using JalbeRel.TLMN;
using UnityEngine;
using Xunit;
using static JalbeRel.TLMN.E_CardType;

namespace TLMN.Tests
{
	public class RuleTests : SceneTest
	{
		/// <summary>
		/// These cards belong to no seat's hand.
		/// </summary>
		List<CardManager> Cards (params (int number, E_CardType type)[] cards) {
			return cards.Select(c => Card(c.number, c.type)).ToList();
		}

		/// <summary>
		/// Describes an attack without cards, so ValidForAttack can be compared field by field.
		/// </summary>
		static CurrentAttackInfo Info (E_PlayingType kind, int count, int number, E_CardType type) {
			return new CurrentAttackInfo { playingType = kind, duplicate = count, cardNumberMax = number, cardNumberType = type };
		}

		[Fact]
		public void AttackingType_SingleSetRun_NotARunWithA2NorAMixedPick () {
			CurrentAttackInfo single = game.GetAttackingType(Cards((5, Ro)));
			Assert.Equal((E_PlayingType.Coc, 1, 5, Ro), (single.playingType, single.duplicate, single.cardNumberMax, single.cardNumberType));
			CurrentAttackInfo four = game.GetAttackingType(Cards((7, Bick), (7, Co), (7, Ro), (7, Chuon)));
			Assert.Equal((E_PlayingType.Doi, 4, Co), (four.playingType, four.duplicate, four.cardNumberType));
			// The run is given out of order and still classed Sanh with 4 cards, topped by 12.
			CurrentAttackInfo run = game.GetAttackingType(Cards((10, Bick), (9, Co), (11, Bick), (12, Ro)));
			Assert.Equal((E_PlayingType.Sanh, 4, 12), (run.playingType, run.duplicate, run.cardNumberMax));
			Assert.Equal(E_PlayingType.None, game.GetAttackingType(Cards((11, Bick), (12, Bick), (13, Bick))).playingType);
			Assert.Equal(E_PlayingType.None, game.GetAttackingType(Cards((3, Bick), (3, Co), (4, Bick))).playingType);
			Click("start");
			// Nothing is picked right after start, so nothing can be played.
			Assert.False(game.CanPlayCard());
		}

		[Fact]
		public void ValidForAttack_HigherNumberOrEqualNumberAndHigherSuit () {
			// The table holds a pair of 6 topped by Chuon. A higher number wins whatever the suit,
			// an equal number needs a suit above Chuon (Ro here), and another count or kind never
			// wins.
			CurrentAttackInfo table = Info(E_PlayingType.Doi, 2, 6, Chuon);
			Assert.True(table.ValidForAttack(Info(E_PlayingType.Doi, 2, 7, Bick)));
			Assert.True(table.ValidForAttack(Info(E_PlayingType.Doi, 2, 6, Ro)));
			Assert.False(table.ValidForAttack(Info(E_PlayingType.Doi, 2, 6, Chuon)));
			Assert.False(table.ValidForAttack(Info(E_PlayingType.Doi, 2, 5, Co)));
			Assert.False(table.ValidForAttack(Info(E_PlayingType.Doi, 3, 9, Co)));
			Assert.False(table.ValidForAttack(Info(E_PlayingType.Sanh, 2, 9, Co)));
		}

		[Fact]
		public void ComputerGrouping_RunsSetsAndLooseCards () {
			List<CardManager> hand = Cards((1, Bick), (1, Chuon), (2, Bick), (3, Bick), (5, Bick), (5, Chuon), (5, Ro), (9, Bick), (13, Bick));
			List<List<CardManager>> runs = game.AI_GetContinousCards(hand);
			List<List<CardManager>> sets = game.AI_GetTheSameCards(hand);
			// 1Bick counts in both the run and the pair of 1s. The singles are the cards in
			// neither group: 9Bick and 13Bick.
			Assert.Equal(new[] { "1Bick 2Bick 3Bick" }, runs.Select(Names));
			Assert.Equal(new[] { "1Bick 1Chuon", "5Bick 5Chuon 5Ro" }, sets.Select(Names));
			Assert.Equal("9Bick 13Bick", Names(game.AI_GetSingleCards(hand, runs, sets)));
		}

		static string Names (List<CardManager> cards) {
			return string.Join(" ", cards.Select(c => Name(c.cardInfo)));
		}

		[Fact]
		public void CardSprites_TheAceIs13AndThe2Is1 () {
			Click("start");
			Assert.Equal("a13", game.cacheManager.GetCardSprite(GameConfig.ACard, Co).name);
			Assert.Equal("d1", game.cacheManager.GetCardSprite(GameConfig.PigCard, Bick).name);
			Assert.Equal("13", game.cacheManager.GetCardAvatarSprite(GameConfig.ACard).name);
			Assert.Equal("1", game.cacheManager.GetCardAvatarSprite(GameConfig.PigCard).name);
		}

		[Fact]
		public void PositionCardCenterToUI_Closes13CardsUpAroundTheCentre_AndLaysOutNoneOfNone () {
			List<float> xs = new List<float>();
			game.PositionCardCenterToUI(13, 100f, (i, x) => xs.Add(x));
			// 13 cards 100 wide step 85 apart, so they overlap by 15: from -502.5, 12 steps of 85
			// add 1020 and end at 517.5.
			Assert.Equal(-502.5f, xs[0], 3);
			Assert.Equal(517.5f, xs[12], 3);
			Assert.Equal(85f, xs[1] - xs[0], 3);
			xs.Clear();
			// With no cards, the callback is never called.
			game.PositionCardCenterToUI(0, 100f, (i, x) => xs.Add(x));
			Assert.Empty(xs);
		}

		[Fact]
		public void TurnOrder_WhenAllOthersPass_TheLastToPlayLeadsANewRound () {
			Deal(new[] { (1, Bick), (12, Bick) }, new[] { (2, Bick) }, new[] { (3, Bick) }, new[] { (4, Bick) });
			// Index 1 is 12Bick, since the hand is sorted as 1 then 12. Once all others pass, seat
			// 0 leads a new round on an empty table, and Pass stays off.
			Play(1);
			Assert.True(game.playingTurn.isNewTurn);
			Assert.Empty(Table());
			Assert.All(game.players, p => Assert.True(p.isInTurn));
			Assert.False(game.btnPass.interactable);
		}

		[Fact]
		public void ComputerBeatsARun_WithAHigherSuitOnTheTopCard_OrTheTopOfALongerRun () {
			// The run on the table is 1Co 2Bick 3Bick: its top card is 3Bick, which 3Chuon beats.
			Deal(new[] { (1, Co), (2, Bick), (3, Bick), (11, Bick) },
				new[] { (1, Bick), (2, Chuon), (3, Chuon), (9, Chuon) }, new[] { (9, Bick) }, new[] { (10, Bick) });
			Play(0, 1, 2);
			Assert.Equal(new[] { "1Bick", "2Chuon", "3Chuon" }, Table());
			// Leaving shows the map again, so the next Deal's "start" click can reach the map's
			// button.
			Click("quit");
			Deal(new[] { (1, Bick), (2, Bick), (3, Bick), (11, Bick) },
				new[] { (1, Chuon), (2, Chuon), (3, Chuon), (4, Chuon), (5, Chuon), (6, Chuon) },
				new[] { (9, Bick) }, new[] { (10, Bick) });
			// Seat 1 answers with its top three, 4 to 6 Chuon, out of its six-card run and keeps 1
			// to 3 Chuon.
			Play(0, 1, 2);
			Assert.Equal(new[] { "4Chuon", "5Chuon", "6Chuon" }, Table());
			Assert.Equal(3, Seat(1).cards.Count);
		}
	}
}
