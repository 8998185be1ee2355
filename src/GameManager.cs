/*
 * Runs a four-hand card round in Unity: a 52-card deck of 13 numbers by 4 types is shuffled into
 * four hands of 13, one per seat. The seat in currentPlayer receives card clicks and the button
 * handlers, while NewTurn and NextPlayer give seat 0 the buttons and send every other seat to
 * AIRun. InitMe numbers the seats and builds the PlayingTurn. ResetBoard then deals and calls
 * NewTurn, which hands the lead to playingTurn.idxPlayerMain. Each play, human or AI, is
 * classified by GetAttackingType as Coc, Doi or Sanh, checked against the table through
 * playingTurn.ValidForAttack, recorded with UpdateCurrentTurn and thrown. The NextPlayer coroutine
 * then moves playingTurn.currentPlayerIdx to the next seat, restarts the turn, or shows the
 * end-of-round panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JalbeRel.TLMN
{
    /// <summary>
    /// Holds the seat list, the table state in playingTurn and the UI controls, and contains both
    /// the human turn handlers and the AI move selection that reads the same hands.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public CacheManager cacheManager;

        /// <summary>
        /// The list order is the seat order: InitMe writes each position into the player's idx, and
        /// the next-turn search walks this list upward with wrap-around.
        /// </summary>
        public List<PlayerManager> players;
        public GameObject playerButtonContainer;

        public AttackCardManager attackCardManager;
        /// <summary>
        /// Hidden on every ResetBoard and shown by NextPlayer when the board ends.
        /// </summary>
        public GameObject endRoundContainer;
        
        public Button btnPlay;
        public Button btnPass;
        public Text txtStatus;
        public AudioSource throwCardSound;
        public MapManager mapManager;

        /// <summary>
        /// Replaced by a fresh instance in InitMe; its currentPlayerIdx and idxPlayerMain say whose
        /// move it is and who leads the current turn.
        /// </summary>
        public PlayingTurn playingTurn;
        private int currentPlayerIdx;
        /// <summary>
        /// Set once in InitMe from players[currentPlayerIdx]; card-click wiring, selection checks
        /// and button handlers all go through this seat.
        /// </summary>
        private PlayerManager currentPlayer;

        /// <summary>
        /// Must run before any other entry point, because ResetBoard subscribes to currentPlayer's
        /// cards and NewTurn calls into playingTurn, and both are set up here.
        /// </summary>
        public void InitMe()
        {
            for (int i = 0; i < players.Count; i++)
            {
                // Seat indices are written before anything deals, so later lookups such as
                // players[pm.idx] in SomePlayerWin resolve to the right seat.
                players[i].idx = i;
            }

            currentPlayer = players[currentPlayerIdx];
            playingTurn = new PlayingTurn();
            playingTurn.InitMe(this);
            cacheManager.InitMe(this);
            attackCardManager.InitMe(this);
            // Both indices start at 0, so seat 0 leads the first turn and NewTurn gives it the
            // buttons instead of running the AI.
            playingTurn.currentPlayerIdx = playingTurn.idxPlayerMain = 0;
            ResetBoard();
        }

        /// <summary>
        /// Builds all 52 cards and removes 13 at random per hand, so the four returned lists are
        /// disjoint and the working deck is empty after the fourth draw (52 - 4*13 = 0).
        /// </summary>
        private List<List<CardManager>> GenerateCard()
        {
            List<CardManager> cards1 = new List<CardManager>();
            List<CardManager> cards2 = new List<CardManager>();
            List<CardManager> cards3 = new List<CardManager>();
            List<CardManager> cards4 = new List<CardManager>();

            List<CardManager> allcards = new List<CardManager>();
            // Numbers run 1 to 13 and types 1 to 4; each type is cast straight to E_CardType, so
            // the enum needs members at those values.
            for (int i = 1; i <= 13; i++)
            {
                for (int j = 1; j <= 4; j++)
                {
                    CardManager cardManager = new CardManager();
                    cardManager.InitMe(this, i, (E_CardType)j);
                    allcards.Add(cardManager);
                }
            }

            // The ref on the target list is required because Pick13Card assigns a new list to it;
            // without ref, cards1 to cards4 would stay empty.
            Pick13Card(ref allcards, ref cards1);
            Pick13Card(ref allcards, ref cards2);
            Pick13Card(ref allcards, ref cards3);
            Pick13Card(ref allcards, ref cards4);

            List<List<CardManager>> results = new List<List<CardManager>>();
            results.Add(cards1);
            results.Add(cards2);
            results.Add(cards3);
            results.Add(cards4);
            return results;
        }
        
        /// <summary>
        /// Draws 13 cards uniformly without replacement: each draw picks an index, copies that card
        /// out and removes it from the source list, which shrinks by 13 per call.
        /// </summary>
        private void Pick13Card(ref List<CardManager> cards, ref List<CardManager> cards13)
        {
            // The caller's list is replaced rather than appended to, so anything it held before is
            // dropped.
            cards13 = new List<CardManager>();
            int rand = 0;
            for (int i = 0; i < 13; i++)
            {
                // The integer overload of Random.Range excludes its upper bound, so rand stays
                // within 0..cards.Count-1 as long as cards is not empty.
                rand = UnityEngine.Random.Range(0, cards.Count);
                cards13.Add(cards[rand]);
                cards.RemoveAt(rand);
            }
        }
        
        /// <summary>
        /// Deals a new board. It indexes results by seat, so the seat list must have at most four
        /// entries, one for each dealt hand.
        /// </summary>
        public void ResetBoard()
        {
            List<List<CardManager>> results = GenerateCard();
            endRoundContainer.SetActive(false);
            
            for (int i = 0; i < players.Count; i++)
            {
                players[i].InitMe(this);
                players[i].isInTurn = true;
                // Each seat's in-turn flag is set just before its new hand is given; NewTurn sets
                // the flags again later.
                players[i].NewGame(results[i]);
            }

            // Only the currentPlayer seat's cards get the click handler. Removing before adding
            // keeps a single subscription if the same view is wired twice.
            for (int j = 0; j < currentPlayer.cards.Count; j++)
            {
                currentPlayer.cards[j].view.onClickMe -= OnCardPlayer1Click;
                currentPlayer.cards[j].view.onClickMe += OnCardPlayer1Click;
            }

            NewTurn();
        }

        /// <summary>
        /// Lets the player change the selection with SelectCard, then recomputes whether the play
        /// button may be used, so the button state follows every click.
        /// </summary>
        private void OnCardPlayer1Click(CardView obj)
        {
            currentPlayer.SelectCard(obj.cardManager);
            if (CanPlayCard())
            {
                btnPlay.interactable = true;
            }
            else
            {
                btnPlay.interactable = false;
            }
        }

        /// <summary>
        /// Three gates in order: a non-empty selection, a recognised shape, and a shape that beats
        /// the table according to playingTurn.ValidForAttack. The empty check must come first
        /// because GetAttackingType returns null for an empty list, and reading playingType from it
        /// would throw.
        /// </summary>
        public bool CanPlayCard()
        {
            PlayerManager pm = currentPlayer;
            List<CardManager> cards = pm.lstSelectedCard;

            if (cards.Count == 0)
            {
                return false;
            }
            
            CurrentAttackInfo info = GetAttackingType(cards);
            if (info.playingType == E_PlayingType.None)
            {
                return false;
            }

            if (playingTurn.ValidForAttack(info) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Instantiates the card prefab as an active object and links card and view both ways, so
        /// card logic can reach its view and the view's click event carries its card.
        /// </summary>
        public void CreateCardView(CardManager cardManager)
        {
            CardView view = MyInstance(cacheManager.cardViewPrefab).GetComponent<CardView>();
            view.InitMe(cardManager);
            cardManager.view = view;
        }

        /// <summary>
        /// Returns a new list ordered by number, then by type, and leaves the input order
        /// unchanged. For example, (5,t3), (3,t4), (5,t1) becomes (3,t4), (5,t1), (5,t3), so within
        /// a number the last card has the highest type, which the AI methods rely on.
        /// </summary>
        public List<CardManager> ArrangeCardFromSmallToLarge(List<CardManager> cards)
        {
            List<CardManager> sorted = cards.OrderBy(order => order.cardInfo.number)
                .ThenBy(order => order.cardInfo.type).ToList();

            // debug
            for (int i = 0; i < sorted.Count; i++)
            {
                sorted[i].ToViewName();
            }
            
            return sorted;
        }

        /// <summary>
        /// Uses the same number-then-type order for views already on the table.
        /// </summary>
        public List<AttackCardView> ArrangeCardFromSmallToLarge(List<AttackCardView> cards)
        {
            return cards.OrderBy(order => order.cardInfo.number)
                .ThenBy(order => order.cardInfo.type).ToList();
        }

        /// <summary>
        /// Computes an x offset for each of totalCard cards and passes it to the callback with the
        /// card's index. Neighbours are spaced cardWidth - bonus apart. Example: 13 cards of width
        /// 100 give bonus 15, start -(650 - 7.5*13) + 50 = -502.5, and x = -502.5 + 85*i, so the
        /// positions run from -502.5 to 517.5.
        /// </summary>
        public void PositionCardCenterToUI(int totalCard, float cardWidth, Action<int, float> onFetchPosX)
        {
            // With no cards it logs and returns without calling the callback.
            if (totalCard == 0)
            {
                Debug.LogError("ArrangeCardUI  ==> There are no cards to arrange");
                return;
            }

            float dif = 15f; // khoang cach giua 2 la bai lui ve sau tren 13 la bai
            // The overlap grows with the hand size: 13 cards overlap by the full 15 units, one
            // card by about 1.15.
            float bonus = totalCard * dif / 13;
            float totalWith = totalCard * cardWidth;

            float cardStartPosX = totalWith / 2 - (bonus / 2) * totalCard;
            cardStartPosX *= -1;
            cardStartPosX += cardWidth / 2;
            for (int i = 0; i < totalCard; i++)
            {
                var cardPosX = cardStartPosX + cardWidth * i - bonus * i;
                onFetchPosX.Invoke(i, cardPosX);
            }
        }

        public void PlaySoundThrowCard()
        {
            throwCardSound.Play();
        }

        /// <summary>
        /// Tries the shapes in a fixed order: single, same number, then run. The size limits (1, 2
        /// to 4 equal numbers, 3 or more consecutive distinct numbers) keep the shapes from
        /// overlapping. If none matches, it returns the last attempt with playingType None, and it
        /// returns null only for an empty list.
        /// </summary>
        public CurrentAttackInfo GetAttackingType(List<CardManager> cards)
        {
            if (cards.Count == 0)
            {
                return null;
            }
            
            CurrentAttackInfo info = ValidSelectedCard_SingleCard(cards);
            if (info.playingType != E_PlayingType.None)
            {
                return info;
            }

            info = ValidSelectedCard_TheSame(cards);
            if (info.playingType != E_PlayingType.None)
            {
                return info;
            }

            info = ValidSelectedCard_Continous(cards);
            if (info.playingType != E_PlayingType.None)
            {
                return info;
            }

            return info;
        }

        /// <summary>
        /// Any single card is a Coc; ResetMe receives the list, the type and a count of 1.
        /// </summary>
        public CurrentAttackInfo ValidSelectedCard_SingleCard(List<CardManager> cards)
        {
            CurrentAttackInfo info = new CurrentAttackInfo();
            info.playingType = E_PlayingType.None;
            if (cards.Count != 1)
            {
                return info;
            }

            info.ResetMe(cards, E_PlayingType.Coc, cards.Count);
            return info;
        }

        /// <summary>
        /// Accepts 2 to 4 cards whose neighbours share a number. Equality carries through, so all
        /// cards match; no sorting is needed. Example: three 9s pass, but 9, 9, 10 fails at the
        /// second comparison.
        /// </summary>
        public CurrentAttackInfo ValidSelectedCard_TheSame(List<CardManager> cards)
        {
            CurrentAttackInfo info = new CurrentAttackInfo();
            info.playingType = E_PlayingType.None;
            if (cards.Count < 2)
            {
                return info;
            }

            if (cards.Count > 4)
            {
                return info;
            }

            for (int i = 0; i < cards.Count - 1; i++)
            {
                if (cards[i].cardInfo.number != cards[i + 1].cardInfo.number)
                {
                    return info;
                }
            }

            info.ResetMe(cards, E_PlayingType.Doi, cards.Count);
            return info;
        }

        /// <summary>
        /// A Sanh needs 3 or more cards with strictly consecutive numbers. Any 2 (PigCard) rejects
        /// the run, and a repeated number fails the +1 test.
        /// </summary>
        public CurrentAttackInfo ValidSelectedCard_Continous(List<CardManager> cards)
        {
            CurrentAttackInfo info = new CurrentAttackInfo();
            info.playingType = E_PlayingType.None;
            if (cards.Count < 3)
            {
                return info;
            }

            // Sorts a copy so the +1 test can walk neighbours; ResetMe still receives the caller's
            // unsorted list. Example: 7, 5, 6 sorts to 5, 6, 7 and passes.
            List<CardManager> sortedCards = ArrangeCardFromSmallToLarge(cards);

            for (int i = 0; i < sortedCards.Count - 1; i++)
            {
                // Both cards of each pair are checked, so a PigCard that sorts last is also
                // caught.
                if (sortedCards[i].cardInfo.number == GameConfig.PigCard || sortedCards[i + 1].cardInfo.number == GameConfig.PigCard)
                {
                    return info;
                }

                if (sortedCards[i].cardInfo.number + 1 != sortedCards[i + 1].cardInfo.number)
                {
                    return info;
                }
            }

            info.ResetMe(cards, E_PlayingType.Sanh, cards.Count);
            return info;
        }

        /// <summary>
        /// Reports whether any inner list holds a card equal to cm by SameAs, checking every group
        /// in order.
        /// </summary>
        private bool IsInList2(CardManager cm, List<List<CardManager>> lst)
        {
            if (lst.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < lst.Count; i++)
            {
                for (int j = 0; j < lst[i].Count; j++)
                {
                    if (cm.SameAs(lst[i][j]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the selection and disables the play button; NextPlayer calls this at the start of
        /// every seat change.
        /// </summary>
        public void OnBtnResetSelectedClick()
        {
            currentPlayer.ResetSelectedCard();
            btnPlay.interactable = false;
        }
        
        /// <summary>
        /// Handles the human play. The play button is enabled only after CanPlayCard passes, so the
        /// selection reaching here is expected to be a valid, non-null-classified shape.
        /// </summary>
        public void OnPlayClick()
        {
            PlayerManager pm = currentPlayer;
            List<CardManager> cards = pm.lstSelectedCard;

            // debug hien thi la bai dang choi
            List<CardManager> attackCards = new List<CardManager>();
            // The table view receives its own list, separate from lstSelectedCard.
            for (int i = 0; i < cards.Count; i++)
            {
                attackCards.Add(cards[i]);
            }
            attackCardManager.SetCard(attackCards, new Vector3(), true);

            // The selection is classified and recorded on the table before ThrowCard is called on
            // the player, using the currentPlayerIdx field as the seat index.
            CurrentAttackInfo info = GetAttackingType(cards);
            playingTurn.UpdateCurrentTurn(currentPlayerIdx, info);
            pm.ThrowCard();
            StartCoroutine(NextPlayer());
        }

        /// <summary>
        /// Clearing isInTurn makes GetNextTurnPlayerIdx skip this seat until NewTurn sets every
        /// flag back to true.
        /// </summary>
        public void OnPassClick()
        {
            currentPlayer.isInTurn = false;
            StartCoroutine(NextPlayer());
        }

        /// <summary>
        /// Shows the action buttons; the seat that leads the turn cannot pass, so Pass is disabled
        /// whenever the current seat is the turn leader.
        /// </summary>
        public void ChangeToCurrentPlayerTurn()
        {
            playerButtonContainer.SetActive(true);
            if (playingTurn.currentPlayerIdx == playingTurn.idxPlayerMain)
            {
                btnPass.interactable = false;
            }
            else
            {
                btnPass.interactable = true;
            }
        }

        /// <summary>
        /// Starts a turn led by idxPlayerMain: it clears the table, puts every seat back in play
        /// and resets playingTurn before moving the current index to the leader. Leader 0 gets the
        /// buttons; any other leader plays through AIRun at once, with no delay.
        /// </summary>
        public void NewTurn()
        {
            attackCardManager.HideAll();
            for (int i = 0; i < players.Count; i++)
            {
                players[i].isInTurn = true;
            }
            
            playingTurn.NewTurn();
            playingTurn.currentPlayerIdx = playingTurn.idxPlayerMain;
            
            if (playingTurn.idxPlayerMain == 0)
            {
                ChangeToCurrentPlayerTurn();
            }
            else
            {
                AIRun();
            }
        }

        /// <summary>
        /// The board ends once all but one seat have emptied their hands. With four seats, the
        /// third empty hand returns true at once, without checking the rest.
        /// </summary>
        private bool IsEndBoard()
        {
            int countEnd = 0;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].cards.Count == 0)
                {
                    countEnd++;
                    if (countEnd >= players.Count - 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the seats after idxPlayerEndCard with wrap-around and returns the first one that
        /// still holds cards. The 10-step cap covers every seat at least twice with four seats; -2
        /// means no seat has cards.
        /// </summary>
        private int GetPlayerHuongXoay(int idxPlayerEndCard)
        {
            int totalLoop = 0;
            int playerIdx = idxPlayerEndCard;
            while (totalLoop < 10)
            {
                playerIdx++;
                totalLoop++;
                
                if (playerIdx >= players.Count)
                {
                    playerIdx = 0;
                }

                if (players[playerIdx].cards.Count > 0)
                {
                    return playerIdx;
                }
            }

            return -2;
        }

        // return == -1  ==> new turn
        // return == -2  ==> end game
        private int GetNextTurnPlayerIdx(ref bool isHuongXoay)
        {
            // Cleared first, so callers see true only when the lead passes to another seat.
            isHuongXoay = false;

            int idx = playingTurn.currentPlayerIdx;
            int totalLoop = 0;

            // A finished board returns -2 before any walk, even if the current seat could still
            // move.
            if (IsEndBoard())
            {
                return -2;
            }
            
            // Steps through the seats in index order from the current seat. Example with four
            // seats: current 1, leader 0, seat 2 passed and seat 3 in turn returns 3. If seat 3
            // had also passed, the walk reaches 0 and returns -1 for a new turn.
            while (totalLoop < 10)
            {
                idx++;
                totalLoop++;
                
                if (idx >= players.Count)
                {
                    idx = 0;
                }

                // The leader check comes before the isInTurn check, so reaching the leader always
                // ends the walk. If the leader still has cards, the result is a new turn. If the
                // leader's hand is empty, the lead moves to the next seat holding cards.
                if (idx == playingTurn.idxPlayerMain)
                {
                    if (players[idx].cards.Count == 0)
                    {
                        int result = GetPlayerHuongXoay(idx);
                        if (result == -2)
                        {
                            // end game
                            return -2;
                        }
                        else
                        {
                            isHuongXoay = true;
                            return result;
                        }
                    }
                    else
                    {
                        return -1; // new turn                        
                    }
                }

                if (players[idx].cards.Count > 0 && players[idx].isInTurn)
                {
                    return idx;
                }
            }

            // Ten steps without a result falls back to a new turn rather than stalling.
            Debug.LogError("GetNextTurnPlayerIdx  ==> Endless loop");
            return -1; // new turn
        }

        /// <summary>
        /// Advances play after every play or pass. isHuongXoay is checked first because it carries
        /// a real seat index. Then -2 ends the board, -1 restarts the turn, and any other value
        /// becomes the current seat after a 0.5 second pause. AIRun starts this coroutine again, so
        /// AI seats chain through it one move at a time.
        /// </summary>
        private IEnumerator NextPlayer()
        {
            OnBtnResetSelectedClick();

            bool isHuongXoay = false;
            int playerIdx = GetNextTurnPlayerIdx(ref isHuongXoay);

            if (isHuongXoay)
            {
                // The new leader becomes both leader and current seat before NewTurn, which reads
                // idxPlayerMain.
                playingTurn.idxPlayerMain = playerIdx;
                playingTurn.currentPlayerIdx = playerIdx;
                NewTurn();
                yield break;
            }

            if (playerIdx == -2)
            {
                Debug.LogError("Tất cả player đã đánh hết bài");
                endRoundContainer.SetActive(true);
                yield break;
            }

            if (playerIdx == -1)
            {
                NewTurn();
                yield break;
            }

            playingTurn.currentPlayerIdx = playerIdx;

            txtStatus.text = "Player " + playingTurn.currentPlayerIdx + " turn";
            // The buttons are hidden during the pause so the human cannot act while another seat's
            // move is pending.
            playerButtonContainer.SetActive(false);
            yield return new WaitForSeconds(0.5f);

            if (playingTurn.currentPlayerIdx == 0)
            {
                ChangeToCurrentPlayerTurn();
            }
            else
            {
                AIRun();
            }
        }

        /// <summary>
        /// Counts the seats with empty hands. If it is called after pm has emptied its hand, the
        /// count includes pm, so the first seat out gets 1 and the second gets 2.
        /// </summary>
        private int GetRank()
        {
            int rank = 0;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].cards.Count == 0)
                {
                    rank++;
                }
            }

            return rank;
        }

        public void SomePlayerWin(PlayerManager pm)
        {
            int rank = GetRank();
            players[pm.idx].DisplayRankResult(rank);
        }

        public void OnDrawClick()
        {
            // Seat 0 leads the round that ResetBoard starts.
            playingTurn.currentPlayerIdx = playingTurn.idxPlayerMain = 0;
            ResetBoard();
        }
        
        /// <summary>
        /// Starts a fresh turn led by seat 0 without dealing again.
        /// </summary>
        public void Test_NewTurn()
        {
            playingTurn.currentPlayerIdx = playingTurn.idxPlayerMain = 0;
            NewTurn();
        }
        
        /// <summary>
        /// Puts a copy of seat 1's whole hand on the table view, using the same call as a play but
        /// with false as the last argument.
        /// </summary>
        public void Test_ShowAllCardP2()
        {
            PlayerManager pm = players[1];
            
            List<CardManager> cards = pm.cards;
          
            // debug hien thi la bai dang choi
            List<CardManager> attackCards = new List<CardManager>();
            for (int i = 0; i < cards.Count; i++)
            {
                attackCards.Add(cards[i]);
            }
            attackCardManager.SetCard(attackCards, new Vector3(), false);
        }

        /// <summary>
        /// Clones the prefab and activates the copy, so an inactive prefab still yields a visible
        /// object.
        /// </summary>
        public GameObject MyInstance(GameObject prefab)
        {
            GameObject go = Instantiate(prefab);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// SetParent keeps world transforms by default, which can change localScale under a scaled
        /// parent; the scale is saved and written back after reparenting.
        /// </summary>
        public void MySetParent(RectTransform rt, RectTransform rtParent)
        {
            Vector3 localScale = rt.transform.localScale;
            rt.transform.SetParent(rtParent);
            rt.transform.localScale = localScale;
        }

        public void BtnQuit_OnClick()
        {
            mapManager.ShowMe();
        }

        // AI
        private List<CardManager> AI_CalculateNextAttackCardInTurn_Doi(PlayerManager pm, PlayingTurn playingTurn)
        {
            List<CardManager> cards = ArrangeCardFromSmallToLarge(pm.cards);
            List<List<CardManager>> lstTheSame = AI_GetTheSameCards(cards);
            for (int i = 0; i < lstTheSame.Count; i++)
            {
                List<CardManager> cms = lstTheSame[i];
                // Groups come from a sorted hand, so the last card has the group's highest type
                // and stands for the whole group.
                CardManager cm = cms[cms.Count - 1];
                CurrentAttackInfo info = new CurrentAttackInfo();
                info.cardNumberMax = cm.cardInfo.number;
                info.cardNumberType = cm.cardInfo.type;
                info.duplicate = cms.Count;
                info.playingType = E_PlayingType.Doi;
                if (playingTurn.ValidForAttack(info))
                {
                    // A 2 (PigCard) is held back while this seat has more than seven cards.
                    if (cm.cardInfo.number == GameConfig.PigCard && pm.cards.Count > 7)
                    {
                        continue;
                    }
                    
                    return cms;
                }
            }
            
            for (int i = 0; i < lstTheSame.Count; i++)
            {
                List<CardManager> cms = lstTheSame[i];
                // Groups no larger than the table's count are skipped: a group of equal size was
                // already offered whole in the first pass.
                if (cms.Count <= playingTurn.info.duplicate)
                {
                    continue;
                }
                
                List<CardManager> realyResult = new List<CardManager>();
                // Starts at Count - duplicate so the highest-typed cards are kept. Example: a
                // triple of 9s with types 1, 2, 4 against a pair keeps 9/t2 and 9/t4.
                for (int j = cms.Count - playingTurn.info.duplicate; j < cms.Count; j++)
                {
                    realyResult.Add(cms[j]);
                }
                
                CardManager cm = realyResult[realyResult.Count - 1];
                CurrentAttackInfo info = new CurrentAttackInfo();
                info.cardNumberMax = cm.cardInfo.number;
                info.cardNumberType = cm.cardInfo.type;
                info.duplicate = realyResult.Count;
                info.playingType = E_PlayingType.Doi;
                if (playingTurn.ValidForAttack(info))
                {
                    if (cm.cardInfo.number == GameConfig.PigCard && pm.cards.Count > 7)
                    {
                        continue;
                    }
                    
                    return realyResult;
                }
            }

            return new List<CardManager>();
        }

        /// <summary>
        /// Answers a run. The first pass offers whole runs, lowest first. The second pass cuts a
        /// longer run down to its top cards, keeping the table's length, so the top card and the
        /// count both match the table.
        /// </summary>
        private List<CardManager> AI_CalculateNextAttackCardInTurn_Sanh(PlayerManager pm, PlayingTurn playingTurn)
        {
            List<CardManager> cards = ArrangeCardFromSmallToLarge(pm.cards);
            List<List<CardManager>> lstSanh = AI_GetContinousCards(cards);
            // check xem con nao + sanh trc xem dc khong
            for (int i = 0; i < lstSanh.Count; i++)
            {
                List<CardManager> cms = lstSanh[i];
                CardManager cm = cms[cms.Count - 1];
                CurrentAttackInfo info = new CurrentAttackInfo();
                info.cardNumberMax = cm.cardInfo.number;
                info.cardNumberType = cm.cardInfo.type;
                info.duplicate = cms.Count;
                info.playingType = E_PlayingType.Sanh;
                if (playingTurn.ValidForAttack(info))
                {
                    return cms;
                }
            }

            for (int i = 0; i < lstSanh.Count; i++)
            {
                List<CardManager> cms = lstSanh[i];
                CardManager cm = cms[cms.Count - 1];
                if (cms.Count <= playingTurn.info.duplicate)
                {
                    continue;
                }
                
                List<CardManager> realyResult = new List<CardManager>();
                // n is the start index of the kept cards, and the cut is tried only when that
                // index is at least 3. Example against a 3-card run: a hand run 4..10 gives n = 4
                // and plays 8, 9, 10, while a run 4..8 gives n = 2 and is skipped.
                int n = cms.Count - playingTurn.info.duplicate;
                if (n < 3)
                {
                    continue;
                }
                for (; n < cms.Count; n++)
                {
                    realyResult.Add(cms[n]);
                }
                CurrentAttackInfo info = new CurrentAttackInfo();
                info.cardNumberMax = cm.cardInfo.number;
                info.cardNumberType = cm.cardInfo.type;
                info.duplicate = realyResult.Count;
                info.playingType = E_PlayingType.Sanh;
                if (playingTurn.ValidForAttack(info))
                {
                    return realyResult;
                }
            }
            
            return new List<CardManager>();
        }

        /// <summary>
        /// Answers a single card in three tiers: loose cards, then the top card of a same-number
        /// group, then the top card of a run. Each tier goes from low to high, and a PigCard is
        /// held back while the seat has more than seven cards. One info object is reused, and only
        /// its number and type change per candidate.
        /// </summary>
        private List<CardManager> AI_CalculateNextAttackCardInTurn_Coc(PlayerManager pm, PlayingTurn playingTurn)
        {
            List<CardManager> cards = ArrangeCardFromSmallToLarge(pm.cards);
            List<List<CardManager>> lstTheSame = AI_GetTheSameCards(cards);
            List<List<CardManager>> lstSanh = AI_GetContinousCards(cards);
            // Loose cards are those in neither a run nor a same-number group, so spending them
            // first leaves combinations intact.
            List<CardManager> lstCocs = AI_GetSingleCards(cards, lstSanh, lstTheSame);

            CurrentAttackInfo info = new CurrentAttackInfo();
            info.duplicate = 1;
            info.playingType = E_PlayingType.Coc;
            List<CardManager> results = new List<CardManager>();

            {
                for (int i = 0; i < lstCocs.Count; i++)
                {
                    CardManager cm = lstCocs[i];
                    info.cardNumberMax = cm.cardInfo.number;
                    info.cardNumberType = cm.cardInfo.type;
                    if (playingTurn.ValidForAttack(info))
                    {
                        if (cm.cardInfo.number == GameConfig.PigCard && pm.cards.Count > 7)
                        {
                            continue;
                        }
                        
                        results = new List<CardManager>();
                        results.Add(cm);
                        return results;
                    }
                }

                for (int i = 0; i < lstTheSame.Count; i++)
                {
                    List<CardManager> cms = lstTheSame[i];
                    CardManager cm = cms[cms.Count - 1];
                    // Pairs are left intact unless they are Aces or 2s. Sets of three or more
                    // may give up their top card.
                    if (cms.Count <= 2 && cm.cardInfo.number != GameConfig.PigCard && cm.cardInfo.number != GameConfig.ACard)
                    {
                        continue;
                    }
                    info.cardNumberMax = cm.cardInfo.number;
                    info.cardNumberType = cm.cardInfo.type;
                    if (playingTurn.ValidForAttack(info))
                    {
                        if (cm.cardInfo.number == GameConfig.PigCard && pm.cards.Count > 7)
                        {
                            continue;
                        }
                        
                        results = new List<CardManager>();
                        results.Add(cm);
                        return results;
                    }
                }

                for (int i = 0; i < lstSanh.Count; i++)
                {
                    List<CardManager> cms = lstSanh[i];
                    CardManager cm = cms[cms.Count - 1];
                    // A run of exactly three is never broken, since taking its top card would
                    // leave two cards, below the minimum for a Sanh.
                    if (cms.Count <= 3)
                    {
                        continue;
                    }
                    info.cardNumberMax = cm.cardInfo.number;
                    info.cardNumberType = cm.cardInfo.type;
                    if (playingTurn.ValidForAttack(info))
                    {
                        if (cm.cardInfo.number == GameConfig.PigCard && pm.cards.Count > 7)
                        {
                            continue;
                        }
                        
                        results = new List<CardManager>();
                        results.Add(cm);
                        return results;
                    }
                }
            }
            
            return new List<CardManager>();
        }

        /// <summary>
        /// Chooses the helper that matches the shape on the table; any other playingType yields an
        /// empty list, which AIRun treats as a pass.
        /// </summary>
        private List<CardManager> AI_CalculateNextAttackCardInTurn(PlayerManager pm, PlayingTurn playingTurn)
        {
            switch (playingTurn.info.playingType)
            {
                case E_PlayingType.Doi:
                    return AI_CalculateNextAttackCardInTurn_Doi(pm, playingTurn);
                case E_PlayingType.Sanh:
                    return AI_CalculateNextAttackCardInTurn_Sanh(pm, playingTurn);
                case E_PlayingType.Coc:
                    return AI_CalculateNextAttackCardInTurn_Coc(pm, playingTurn);
            }

            return new List<CardManager>();
        }
        
        /// <summary>
        /// A simpler reply: it offers only whole groups, whole runs or loose single cards matching
        /// the table's shape. It never splits a combination and never holds back a PigCard.
        /// </summary>
        private List<CardManager> AI_CalculateNextAttackCardInTurn_VeryEasy(PlayerManager pm, PlayingTurn playingTurn)
        {
            List<CardManager> cards = ArrangeCardFromSmallToLarge(pm.cards);
            List<List<CardManager>> lstTheSame = AI_GetTheSameCards(cards);
            List<List<CardManager>> lstSanh = AI_GetContinousCards(cards);
            List<CardManager> lstCocs = AI_GetSingleCards(cards, lstSanh, lstTheSame);

            switch (playingTurn.info.playingType)
            {
                case E_PlayingType.Doi:
            
                    for (int i = 0; i < lstTheSame.Count; i++)
                    {
                        List<CardManager> cms = lstTheSame[i];
                        CardManager cm = cms[cms.Count - 1];
                        CurrentAttackInfo info = new CurrentAttackInfo();
                        info.cardNumberMax = cm.cardInfo.number;
                        info.cardNumberType = cm.cardInfo.type;
                        info.duplicate = cms.Count;
                        info.playingType = E_PlayingType.Doi;
                        if (playingTurn.ValidForAttack(info))
                        {
                            return cms;
                        }
                    }

                    break;
                case E_PlayingType.Sanh:
                    
                    for (int i = 0; i < lstSanh.Count; i++)
                    {
                        List<CardManager> cms = lstSanh[i];
                        CardManager cm = cms[cms.Count - 1];
                        CurrentAttackInfo info = new CurrentAttackInfo();
                        info.cardNumberMax = cm.cardInfo.number;
                        info.cardNumberType = cm.cardInfo.type;
                        info.duplicate = cms.Count;
                        info.playingType = E_PlayingType.Sanh;
                        if (playingTurn.ValidForAttack(info))
                        {
                            return cms;
                        }
                    }
                    break;
                    
                case E_PlayingType.Coc:
                    for (int i = 0; i < lstCocs.Count; i++)
                    {
                        CardManager cm = lstCocs[i];
                        CurrentAttackInfo info = new CurrentAttackInfo();
                        info.cardNumberMax = cm.cardInfo.number;
                        info.cardNumberType = cm.cardInfo.type;
                        info.duplicate = 1;
                        info.playingType = E_PlayingType.Coc;
                        if (playingTurn.ValidForAttack(info))
                        {
                            List<CardManager> results = new List<CardManager>();
                            results.Add(cm);
                            return results;
                        }
                    }
                    break;
            }

            return new List<CardManager>();
        }

        /// <summary>
        /// Leads a new turn. It collects the shapes the hand can form (1 loose card, 2 run, 3
        /// same-number group) and picks one at random with equal odds, then plays the lowest loose
        /// card, the first run or the first group in full. Any card is either loose or part of a
        /// run or group, so a non-empty hand offers at least one code.
        /// </summary>
        private List<CardManager> AI_CalculateNextAttackCardInNewTurn(PlayerManager pm)
        {
            List<CardManager> cards = ArrangeCardFromSmallToLarge(pm.cards);
            List<List<CardManager>> lstTheSame = AI_GetTheSameCards(cards);
            List<List<CardManager>> lstSanh = AI_GetContinousCards(cards);
            List<CardManager> lstCocs = AI_GetSingleCards(cards, lstSanh, lstTheSame);

            List<int> listChois = new List<int>();
            
            if (lstCocs.Count > 0)
            {
                listChois.Add(1);
            }

            if (lstSanh.Count > 0)
            {
                listChois.Add(2);
            }

            if (lstTheSame.Count > 0)
            {
                listChois.Add(3);
            }

            int result = listChois[UnityEngine.Random.Range(0, listChois.Count)];
            
            switch (result)
            {
                case 1:
                    CardManager cm = lstCocs[0];
                    List<CardManager> results = new List<CardManager>();
                    results.Add(cm);
                    return results;
                case 2:
                    return lstSanh[0];
                case 3:
                    return lstTheSame[0];
                // The fallback tries each list in the same order, taking an entry from the first
                // non-empty one.
                default:
                    Debug.LogError("AI new turn  ==>  random type sai, check lại");
                    if (lstCocs.Count > 0)
                    {
                        CardManager cm2 = lstCocs[UnityEngine.Random.Range(0, lstCocs.Count - 1)];
                        List<CardManager> results2 = new List<CardManager>();
                        results2.Add(cm2);
                        return results2;
                    }

                    if (lstSanh.Count > 0)
                    {
                        return lstSanh[UnityEngine.Random.Range(0, lstSanh.Count - 1)];
                    }

                    if (lstTheSame.Count > 0)
                    {
                        return lstTheSame[UnityEngine.Random.Range(0, lstTheSame.Count - 1)];
                    }

                    Debug.LogError("AI new turn  ==>  Không chọn được bài để đánh");
                    return new List<CardManager>();
            }
        }

        /// <summary>
        /// Expects cards sorted by number. It skips 2s, and for repeated numbers it keeps only the
        /// first card, which is the lowest type. Only runs of 3 or more are returned.
        /// </summary>
        public List<List<CardManager>> AI_GetContinousCards(List<CardManager> cards)
        {
            List<List<CardManager>> results = new List<List<CardManager>>();
            if (cards.Count < 3)
            {
                return results;
            }

            List<CardManager> tmps = new List<CardManager>();
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].cardInfo.number == GameConfig.PigCard)
                {
                    continue;
                }

                if (tmps.Count == 0)
                {
                    tmps.Add(cards[i]);
                }
                else
                {
                    // A repeated number is skipped, so the first card of that number, which has
                    // the lowest type in a sorted hand, stays in the run.
                    if (tmps[tmps.Count - 1].cardInfo.number == cards[i].cardInfo.number)
                    {
                        continue;
                    }
                    
                    if (tmps[tmps.Count - 1].cardInfo.number + 1 == cards[i].cardInfo.number)
                    {
                        tmps.Add(cards[i]);
                    }
                    else
                    {
                        // A gap closes the current run, which is kept only if it has 3 or more
                        // cards. Example: numbers 3, 4, 4, 5, 7, 8, 9 yield [3, 4, 5] here and [7,
                        // 8, 9] at the final check.
                        if (tmps.Count >= 3)
                        {
                            results.Add(tmps);
                        }

                        tmps = new List<CardManager>();
                        tmps.Add(cards[i]);
                    }
                }
            }

            if (tmps.Count >= 3)
            {
                results.Add(tmps);
            }

            return results;
        }

        /// <summary>
        /// Groups neighbouring cards of the same number and keeps groups of two or more, so the
        /// input must be sorted by number. Example: 5, 5, 5, 6, 9, 9 yields [5, 5, 5] and [9, 9];
        /// the lone 6 is dropped.
        /// </summary>
        public List<List<CardManager>> AI_GetTheSameCards(List<CardManager> cards)
        {
            List<List<CardManager>> results = new List<List<CardManager>>();
            if (cards.Count < 2)
            {
                return results;
            }

            List<CardManager> tmps = new List<CardManager>();
            for (int i = 0; i < cards.Count; i++)
            {
                if (tmps.Count == 0)
                {
                    tmps.Add(cards[i]);
                }
                else
                {
                    // The comparison is with the group's first card; in sorted input this matches
                    // comparing with the previous card.
                    if (tmps[0].cardInfo.number == cards[i].cardInfo.number)
                    {
                        tmps.Add(cards[i]);
                    }
                    else
                    {
                        if (tmps.Count >= 2)
                        {
                            results.Add(tmps);
                        }

                        tmps = new List<CardManager>();
                        tmps.Add(cards[i]);
                    }
                }
            }

            if (tmps.Count >= 2)
            {
                results.Add(tmps);
            }

            return results;
        }
        
        /// <summary>
        /// Returns the cards, in input order, that belong to no run and no group, matched by
        /// SameAs.
        /// </summary>
        public List<CardManager> AI_GetSingleCards(List<CardManager> cards, List<List<CardManager>> lstSanh, List<List<CardManager>> lstDoi)
        {
            List<CardManager> results = new List<CardManager>();

            for (int i = 0; i < cards.Count; i++)
            {
                if (IsInList2(cards[i], lstSanh))
                {
                    continue;
                }
                
                if (IsInList2(cards[i], lstDoi))
                {
                    continue;
                }

                results.Add(cards[i]);
            }

            return results;
        }
        
        
        // AI
        private void AIRun()
        {
            int playerIdx = playingTurn.currentPlayerIdx;
            Debug.Log("playerIdx:" + playerIdx);
            PlayerManager pm = players[playerIdx];

            // isNewTurn decides whether the seat leads a new turn with any shape or must answer
            // the shape on the table.
            if (playingTurn.isNewTurn)
            {
                Debug.Log("playerIdx:" + playerIdx + " attack new turn");
                pm.lstSelectedCard = AI_CalculateNextAttackCardInNewTurn(pm);
            }
            else
            {
                Debug.Log("playerIdx:" + playerIdx + " attack follow old turn");
                pm.lstSelectedCard = AI_CalculateNextAttackCardInTurn(pm, playingTurn);
            }

            // An empty choice counts as a pass: PassTurn is called on the player, and the turn
            // moves on through NextPlayer.
            if (pm.lstSelectedCard.Count == 0)
            {
                Debug.Log("playerIdx:" + playerIdx + " pass turn");
                pm.PassTurn();
                StartCoroutine(NextPlayer());
                return;
            }

            // The table view gets its own copy of the chosen cards.
            List<CardManager> attackCards = new List<CardManager>();
            for (int i = 0; i < pm.lstSelectedCard.Count; i++)
            {
                attackCards.Add(pm.lstSelectedCard[i]);
            }
            
            attackCardManager.SetCard(attackCards, pm.transform.position, false);

            CurrentAttackInfo info = GetAttackingType(pm.lstSelectedCard);
            if (info.playingType == E_PlayingType.None)
            {
                Debug.Log("AI info.playingType is none");
                return;
            }

            // As in OnPlayClick, the play is recorded on the table before ThrowCard is called on
            // the player.
            playingTurn.UpdateCurrentTurn(playerIdx, info);
            pm.ThrowCard();
            StartCoroutine(NextPlayer());
        }
    }
}
