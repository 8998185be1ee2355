/*
 * Gives each test a fresh scene, started as the player starts it (xUnit makes a new instance per
 * test). It offers helpers to click typed lines and run the clock until no coroutine waits, to
 * read the table's shown cards from left to right, and to deal fixed hands. JobTests drive the
 * game through these as a player does: choosing a mode, dealing, picking, playing, passing, ending
 * rounds, dealing again, quitting and the two Test_ buttons. Because the scene, clock and screen
 * are static, the assembly attribute turns off parallel runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalbeRel.TLMN;
using JalbeRel.TLMN.Example;
using UnityEngine;
using Xunit;
using static JalbeRel.TLMN.E_CardType;

// The scene, the clock and the screen are one for the process, as in a Unity player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TLMN.Tests
{
	/// <summary>The scene as the start builds it, clicked as a player clicks it.</summary>
	public class SceneTest
	{
		/// <summary>
		/// The field initializer runs before the constructor body, so StartScene sees the finished
		/// scene.
		/// </summary>
		protected readonly Scene scene = Scene.Build();
		protected GameManager game { get { return scene.game; } }

		public SceneTest () {
			StandInPlayer.StartScene();
		}

		protected PlayerManager Seat (int i) { return game.players[i]; }

		/// <summary>
		/// Asserts that the line did something, then runs the clock so that every computer turn
		/// finishes before the test looks.
		/// </summary>
		protected void Click (string line) {
			Assert.Null(scene.Click(line));
			StandInPlayer.RunClock();
		}

		/// <summary>
		/// Only active views count, since hidden ones are pooled leftovers. Sorting by local x
		/// gives the order in which they are laid out.
		/// </summary>
		protected List<string> Table () {
			return game.attackCardManager.lstAttackCardView.Where(v => v.gameObject.activeSelf)
				.OrderBy(v => v.rt.localPosition.x).Select(v => Name(v.cardInfo)).ToList();
		}

		/// <summary>
		/// The empty string makes this string concatenation: 5 and Bick give "5Bick".
		/// </summary>
		protected static string Name (CardInfo card) {
			return card.number + "" + card.type;
		}

		/// <summary>Starts a game, then gives each seat the hand given for it.</summary>
		protected void Deal (params (int number, E_CardType type)[][] hands) {
			// "start" deals 13 to every seat first. Only the seats given a hand get new cards,
			// with hands[0] going to seat 0.
			Click("start");
			for (int i = 0; i < hands.Length; i++) {
				Seat(i).NewGame(hands[i].Select(c => Card(c.number, c.type)).ToList());
			}
		}

		protected CardManager Card (int number, E_CardType type) {
			CardManager card = new CardManager();
			card.InitMe(game, number, type);
			return card;
		}

		/// <summary>Seat 0 picks these cards of its hand and plays them.</summary>
		protected void Play (params int[] picks) {
			// The picks are indexes into seat 0's hand as it stands at the call. CanPlayCard must
			// hold before the play, and the clock then runs the other seats' answers.
			foreach (int i in picks) Seat(0).SelectCard(Seat(0).cards[i]);
			Assert.True(game.CanPlayCard());
			game.OnPlayClick();
			StandInPlayer.RunClock();
		}
	}

	public class JobTests : SceneTest
	{
		[Fact]
		public void OpenTheGame_ShowsTheMapWithMode1 () {
			Assert.True(scene.map.canvasMap.activeSelf);
			Assert.False(scene.map.canvasGamePlay.activeSelf);
			Assert.Equal(new[] { true, false, false, false }, scene.map.lstModeTouchLight.Select(l => l.activeSelf));
			Assert.Equal("Play Normal mode", scene.map.txtPlay.text);
		}

		[Fact]
		public void ChooseAMode_LightsItAloneAndLabelsPlay () {
			Click("mode 3");
			Assert.Equal(new[] { false, false, true, false }, scene.map.lstModeTouchLight.Select(l => l.activeSelf));
			Assert.Equal("Play Win by 2 card mode", scene.map.txtPlay.text);
		}

		[Fact]
		public void StartAGame_Deals13EachAndSeat0Leads () {
			Click("start");
			Assert.False(scene.map.canvasMap.activeSelf);
			Assert.True(scene.map.canvasGamePlay.activeSelf);
			Assert.All(game.players, p => Assert.Equal(13, p.cards.Count));
			// 52 distinct names across the four hands means the deal is a whole deck with no card
			// twice.
			Assert.Equal(52, game.players.SelectMany(p => p.cards).Select(c => c.cardInfo.ToViewName()).Distinct().Count());
			List<CardManager> hand = Seat(0).cards;
			for (int i = 1; i < hand.Count; i++) {
				// The key number*10+suit orders by number first and then by suit, so the hand must
				// rise strictly.
				Assert.True(hand[i - 1].cardInfo.number * 10 + (int)hand[i - 1].cardInfo.type < hand[i].cardInfo.number * 10 + (int)hand[i].cardInfo.type);
				Assert.True(hand[i - 1].view.rt.localPosition.x < hand[i].view.rt.localPosition.x);
			}
			Assert.All(hand, c => Assert.NotNull(c.view.cardImg.sprite));
			Assert.True(game.playerButtonContainer.activeSelf);
			Assert.False(game.btnPass.interactable);
		}

		[Fact]
		public void PickACard_RaisesItAndEnablesPlay_PickAgainDropsIt () {
			Click("start");
			Click("card 0");
			Assert.Equal(40f, Seat(0).cards[0].view.rt.localPosition.y);
			Assert.True(game.btnPlay.interactable);
			Click("card 0");
			Assert.Equal(0f, Seat(0).cards[0].view.rt.localPosition.y);
			Assert.False(game.btnPlay.interactable);
		}

		[Fact]
		public void ClearThePick_DropsEveryCard () {
			Click("start");
			Click("card 0");
			Click("card 1");
			Click("reset");
			Assert.All(Seat(0).cards, c => Assert.Equal(0f, c.view.rt.localPosition.y));
			Assert.Empty(Seat(0).lstSelectedCard);
			Assert.False(game.btnPlay.interactable);
		}

		[Fact]
		public void PlayThePick_ShowsItOnTheTable_ThenSeat1ActsAfterHalfASecond () {
			Click("start");
			CardInfo played = Seat(0).cards[0].cardInfo;
			Click("card 0");
			// Calls scene.Click without running the clock, so the state is checked before any
			// computer turn.
			Assert.Null(scene.Click("play"));
			Assert.Equal(12, Seat(0).cards.Count);
			Assert.Equal(new[] { Name(played) }, Table());
			StringWriter screen = new StringWriter();
			StandInPlayer.PrintScreen(screen);
			Assert.Contains("ThrowSound (0, 0, 0) played 1", screen.ToString());
			Assert.Equal(13, Seat(1).cards.Count);
			float start = StandInPlayer.time;
			float acted = -1f;
			// Notes the time of the first coroutine step after the play; seat 1 is expected to act
			// half a second later.
			StandInPlayer.RunClock(() => { if (acted < 0f) acted = StandInPlayer.time; });
			Assert.Equal(0.5f, acted - start);
			Assert.True(Seat(1).cards.Count < 13 || !Seat(1).isInTurn);
		}

		[Fact]
		public void Pass_Seat0SitsOutTheRound () {
			// Seat 0 leads 1Bick and keeps 11Bick; that card is the one left at 758.
			Deal(new[] { (1, Bick), (11, Bick) }, new[] { (2, Bick), (5, Bick) },
				new[] { (3, Bick), (6, Bick) }, new[] { (4, Bick), (7, Bick), (8, Bick) });
			Play(0);
			Assert.True(game.btnPass.interactable);
			Click("pass");
			// Seats 1 to 3 played 5, 6 and 7, then seat 3 led 8 without seat 0 being asked.
			Assert.All(game.players.Skip(1), p => Assert.Empty(p.cards));
			Assert.Single(Seat(0).cards);
			Assert.True(game.endRoundContainer.activeSelf);
		}

		[Fact]
		public void ComputerTurns_BeatASetAndASingle_LeadAndPass () {
			// Seat 0 plays its pair of 1s, seat 1 beats it with its pair of 5s and keeps 9Bick,
			// and seats 2 and 3 hold no pair, so they drop out of the turn.
			Deal(new[] { (1, Bick), (1, Chuon), (11, Bick) }, new[] { (5, Bick), (5, Chuon), (9, Bick) },
				new[] { (2, Bick), (10, Bick) }, new[] { (3, Bick), (4, Chuon) });
			Play(0, 1);
			Assert.Equal(new[] { "5Bick", "5Chuon" }, Table());
			Assert.Single(Seat(1).cards);
			Assert.False(Seat(2).isInTurn);
			Assert.False(Seat(3).isInTurn);
			Click("pass");
			// Seat 1 led its 9 and went out, seat 2 beat it with its 10 and seat 3 passed.
			Assert.Equal("1", Seat(1).txtRank.text);
			Assert.Equal(new[] { "10Bick" }, Table());
			Assert.Equal(new[] { 2 }, Seat(2).cards.Select(c => c.cardInfo.number));
			Assert.Equal(2, Seat(3).cards.Count);
			// After seat 3 passes, the turn is back at seat 0.
			Assert.Equal(0, game.playingTurn.currentPlayerIdx);
		}

		/// <summary>
		/// Index 0 twice: after 1Bick leaves, 11Bick is the first card.
		/// </summary>
		void PlayAShortGame () {
			Deal(new[] { (1, Bick), (11, Bick) }, new[] { (2, Bick), (5, Bick) },
				new[] { (3, Bick), (6, Bick) }, new[] { (4, Bick), (7, Bick) });
			Play(0);
			Play(0);
		}

		[Fact]
		public void Rounds_TheLeadMovesOnFromASeatGoneOut_RanksAndTheEnd () {
			PlayAShortGame();
			// Seat 0 went out on its J and all others passed, so seat 1 led its 5 and seat 2 its 6.
			Assert.Equal(new[] { "1", "2", "3", "" }, game.players.Select(p => p.txtRank.text));
			Assert.Equal(new[] { "6Bick" }, Table());
			Assert.Single(Seat(3).cards);
			Assert.True(game.endRoundContainer.activeSelf);
		}

		[Fact]
		public void DealAgain_AfterAComputerSeatPlayedLast_Deals13EachAndSeat0Leads () {
			PlayAShortGame();
			// Draw sits in the EndRound container, which shows only once the round is over.
			Click("draw");
			Assert.All(game.players, p => Assert.Equal(13, p.cards.Count));
			Assert.Empty(Table());
			Assert.False(game.endRoundContainer.activeSelf);
			Assert.Equal(0, game.playingTurn.idxPlayerMain);
			Assert.Equal(0, game.playingTurn.currentPlayerIdx);
		}

		[Fact]
		public void LeaveTheTable_ShowsTheMap_ThenPlayStartsANewGame () {
			Click("start");
			Click("card 0");
			Click("quit");
			Assert.True(scene.map.canvasMap.activeSelf);
			Assert.False(scene.map.canvasGamePlay.activeSelf);
			Click("start");
			Assert.All(game.players, p => Assert.Equal(13, p.cards.Count));
			// Starting again after quitting with a card picked leaves nothing picked.
			Assert.Empty(Seat(0).lstSelectedCard);
		}

		[Fact]
		public void RestartTheRound_ClearsTheTableAndSeat0Leads () {
			Click("start");
			Click("card 0");
			Click("play");
			Click("newturn");
			Assert.Empty(Table());
			Assert.Equal(0, game.playingTurn.idxPlayerMain);
			Assert.False(game.btnPass.interactable);
		}

		[Fact]
		public void ShowSeat1sHand_LaysItOutOnTheTable () {
			Click("start");
			Click("showp2");
			// The table must show seat 1's cards in the order of seat 1's hand.
			Assert.Equal(Seat(1).cards.Select(c => Name(c.cardInfo)), Table());
		}
	}
}
