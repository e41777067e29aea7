/*
 * Drives a computer-controlled player's turn in the board game: on turn start it either raises
 * money when in debt, decides how to leave jail, or makes one spending move, and then rolls the
 * dice. It also answers trade offers by scoring the offer with a net-worth percentage, and buys or
 * auctions the tile it lands on. Nearly every step is deferred by two seconds through
 * MonoBehaviour.Invoke, which looks methods up by their string name, so renaming any invoked
 * method silently breaks the turn chain. Turn state lives in fields set at the start of each step:
 * the active player, the landed tile, and the pending trade callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace GARTAREN.Eleven.Monopoly
{
    /// <summary>
    /// Needs mGame assigned before any turn begins, because every decision reads from or acts
    /// through it.
    /// </summary>
    public class AI : MonoBehaviour
    {
        /// <summary>
        /// One random generator is shared by the jail choice, the trade card and price, the build
        /// and redeem picks, and the pay-or-chance roll.
        /// </summary>
        System.Random r = new System.Random();
        public GameManager mGame;

        /// <summary>
        /// Set by OnCurrentTurn; every method that reads it works on whichever player started the
        /// most recent turn.
        /// </summary>
        Player mAIPlayer;
        /// <summary>
        /// Written by OnPerformMove and read two seconds later by PerformMove, so a second call
        /// within that window replaces the tile still waiting to be handled.
        /// </summary>
        Tile mCurrentTile;
        /// <summary>
        /// Holds the caller's trade callback between DecideDealMerit and the delayed AcceptOffer or
        /// DeclineOffer; a new trade decision within the two-second delay overwrites it.
        /// </summary>
        JobQueueComplete mTradeJobComplete;
        /// <summary>
        /// Assigned in HandleInDebt as the absolute value of a negative balance, and passed to
        /// CanRepayDebt in HandleCloseToFallingInDebt.
        /// </summary>
        int mRecoverTarget;

        /// <summary>
        /// The values rise from bad to very good, so adding one moves a deal up a single grade;
        /// DecideDealMerit relies on this order.
        /// </summary>
        public enum Deal
        {
            IsBadDeal = 0,
            IsOkayDeal,
            IsGoodDeal,
            IsVeryGoodDeal
        }

        #region Decision - Making
        // ON TURN START
        public void OnCurrentTurn(Player player)
        {
            // Stored before branching so that every deferred step of this turn acts for the same
            // player.
            mAIPlayer = player;
            AIDecisionMaking();
        }

        /// <summary>
        /// Debt is checked before jail, so a jailed player who owes money raises funds first. Each
        /// branch ends, directly or after delays, in OnPreRollDecisionsComplete or in bankruptcy.
        /// </summary>
        void AIDecisionMaking()
        {
            if (mAIPlayer.mIsInDebt || mAIPlayer.mMoney < 0)
            {
                Debugger.Log("mAIPlayer IsInDebt", Debugger.AI);
                HandleInDebt();
            }
            else if (mAIPlayer.mIsInJail)
            {
                HandleInJail();
            }
            else
            {
                HandleExcessFunds();
            }
        }

        void HandleInJail(DecisionComplete OnDecisionComplete = null)
        {
            // r.Next(1, 10) returns 1 to 9, so countTurn is true for 5, 6, 7, 8 or 9, which is
            // five chances in nine. The fine is therefore paid only four times in nine, and only
            // when the player has at least 100.
            bool countTurn = (r.Next(1, 10) > 4) ? true : false;

            // A held release card is always used first, whatever the player's cash.
            if (mAIPlayer.mHasGetOutOfJailChanceCard || mAIPlayer.mHasGetOutOfJailCommunityChestCard)
            {
                Debugger.Log("AI is going to use the card to get out of jail", Debugger.AI);
                mGame.UseJailFreeCard();

                if (OnDecisionComplete != null)
                    OnDecisionComplete();
                else
                    OnPreRollDecisionsComplete();
            }
            else if (mAIPlayer.mMoney >= 100 && !countTurn)
            {
                // The optional callback lets a caller continue its own chain; without one, the
                // dice roll is scheduled.
                Debugger.Log("AI paid the 100$ Fine", Debugger.AI);
                mGame.PayJail100Fine();

                if (OnDecisionComplete != null)
                    OnDecisionComplete();
                else
                    OnPreRollDecisionsComplete();
            }
            else
            {
                // Nothing is paid on this branch, so the roll that follows is the player's only
                // way out of jail this turn.
                Debugger.Log("AI is feeling lucky and wants to roll a double", Debugger.AI);
                if (OnDecisionComplete != null)
                    OnDecisionComplete();
                else
                    OnPreRollDecisionsComplete();
            }
        }

        /// <summary>
        /// Suboptimal for AI
        /// </summary>
        void HandleCloseToFallingInDebt()
        {
            // Raises money only when CanRepayDebt accepts the stored target; otherwise it goes
            // straight to the roll.
            bool canBalance = mAIPlayer.CanRepayDebt(mRecoverTarget);

            if (canBalance)
                RecoverMoney(OnPreRollDecisionsComplete);
            else
                OnPreRollDecisionsComplete();
        }

        void HandleInDebt()
        {
            Invoke("HandleDebt", 2.0f);
            // CanRepayDebt is called with -1 here instead of a target amount. Its result alone
            // decides between liquidating and declaring bankruptcy, each started two seconds
            // later.
            bool isSolvent = mAIPlayer.CanRepayDebt(-1);

            if (isSolvent)
            {
                Debugger.Log("CanRepayDebt", Debugger.AI);
                // Example: a balance of -150 stores 150 as the recovery target.
                mRecoverTarget = Mathf.Abs(mAIPlayer.mMoney);
                Invoke("RecoverTotalMoney", 2.0f);
            }
            else
            {
                Debugger.Log("Declaring Bankruptcy", Debugger.AI);
                Invoke("DeclareBankruptcy", 2.0f);
            }
        }

        void RecoverTotalMoney()
        {
            RecoverMoney(OnPreRollDecisionsComplete);
        }

        /// <summary>
        /// Optimal for AI
        /// </summary>
        void HandleExcessFunds()
        {
            // IF YOU HAVE MORTGAGED PROPERTIES
            if (mAIPlayer.HasRedeemableProperties())
            {
                // Priority order: redeem a mortgaged card first, then build, then try a trade.
                // Only one of these actions happens per turn, and each ends by scheduling the
                // roll.
                Invoke("AIRedeemProperty", 2.0f);
            }
            // IF YOU WANT TO BUY HOUSES
            else if (mAIPlayer.IsBuildingHousesFeasible())
            {
                Invoke("AIBuildHouse", 2.0f);
            }
            else if (mAIPlayer.IsGroupableCardsOwnedByOtherPlayers())
            {
                // A recent trade blocks another offer, so the player does not offer a trade on
                // every turn.
                if (!mAIPlayer.HasRecentlyTraded())
                {
                    Debug.Log("AI found player holding a card its needs");
                    Invoke("AIOfferTrade", 2.0f);
                }
                else
                    OnPreRollDecisionsComplete();
            }
            else
                OnPreRollDecisionsComplete();
        }


        void AIRedeemProperty()
        {
            // The owned-card count is passed so RedeemProperties scans the whole owned list.
            RedeemProperties(mAIPlayer, mAIPlayer.mMoney, mAIPlayer.mOwnedCards.Count, mAIPlayer.mOwnedCards,
                OnPreRollDecisionsComplete);
        }

        void AIBuildHouse()
        {
            // The count passed here is ignored, because BuildHouses replaces it with the number of
            // board groups.
            BuildHouses(mAIPlayer, mAIPlayer.mMoney, mAIPlayer.mOwnedCards.Count, mAIPlayer.mOwnedCards, OnPreRollDecisionsComplete);
        }

        void AIOfferTrade()
        {
            OfferTrade(OnPreRollDecisionsComplete);
        }

        void OfferTrade(DecisionComplete OnDecisionComplete)
        {
            // The cards the player needs are ones other players own, so the chosen card is the one
            // asked for in the offer.
            List<Card> validCardsForTrade = mAIPlayer.GetCardsNeededFromOtherPlayers();

            // r.Next(0, Count) returns a valid index from 0 to Count - 1, so any card in the list
            // can be picked with equal chance.
            Card cardForTrade = validCardsForTrade[r.Next(0, validCardsForTrade.Count)];

            // SUBOPTIMAL: AI DOESN'T YET UNDERSTAND IN DEBT AND PROMISES UNABLE TO FULFIL
            if (cardForTrade.mProperty.mBuyout < mAIPlayer.mMoney)
            {
                // An offer is made only when the card's buyout is strictly below the player's
                // cash; otherwise the callback runs at once and the turn moves on to the roll.
                HasFundsForTrade(cardForTrade);
            }
            else if (OnDecisionComplete != null)
                OnDecisionComplete();
        }

        void HasFundsForTrade(Card card)
        {
            // The owner field is cast to an int and used as the player id of the trade's other
            // side.
            int ownerID = (int)card.mOwner;
            int cardBuyoutValue = card.mProperty.mBuyout;
            int cardMortgageValue = card.mProperty.mMortgageValue;

            List<Card> sendingCard = new List<Card>();
            List<Card> receivingCard = new List<Card>();

            sendingCard.Add(card);

            // AI ALWAYS ASKS FOR MONEY
            int askForMoney = r.Next(cardMortgageValue, cardBuyoutValue);

            // The only card listed is the wanted card. The asked sum comes from r.Next(mortgage,
            // buyout), which includes the mortgage value and excludes the buyout: for a mortgage
            // value of 100 and a buyout of 200 it is 100 to 199. The other side offers no cards
            // and no money.
            mGame.OfferTrade(mAIPlayer.mID, sendingCard, askForMoney, ownerID, receivingCard, 0);

            // Only outside single-player does this code schedule the return to the pre-roll chain.
            if (!mGame.IsSingleplayer())
                Invoke("OnTradeStatusComplete", 2.0f);                
        }

        public void OnTradeStatusComplete()
        {
            OnPreRollDecisionsComplete();
        }

        void OnPreRollDecisionsComplete()
        {
            // This is the single point where pre-roll work ends; the dice roll follows two seconds
            // later.
            Invoke("OnRollDice", 2.0f);
        }

        void BuildHouses(Player player, int playerMoney, int count, List<Card> cards, DecisionComplete OnDecisionComplete)
        {
            // Replaces the count argument so the loop walks every group index, cast to Game.Group,
            // and not the owned cards.
            count = mGame.mBoard.mGroupColors.Length;

            List<Card> feasibleCards = new List<Card>();

            for (int i = 0; i < count; i++)
            {
                // Cards that are out of play or in a pending trade are left out, so a group owned
                // in full but partly mortgaged does not count as complete.
                List<Card> groupCards = cards.FindAll(delegate (Card t)
                {
                    return t.mTile.mGroup == (Game.Group)i && t.IsCardInPlay() && !t.IsCardInTrade();
                });

                // IF THE ENTIRE GROUP IS OWNED
                if (groupCards.Count == mGame.mBoard.GetGroupCounts(i))
                {
                    // The group qualifies only when the filtered cards match the board's number of
                    // tiles for that group.
                    foreach (var card in groupCards)
                    {
                        // A card qualifies when building keeps the group even, the construction
                        // cost fits the cash, and the card has no visible hotel object.
                        if (player.IsHouseBuildSymmetricallyValid(card, groupCards)
                            && card.mProperty.mConstruction <= playerMoney && !card.mTile.mHotelObject.activeInHierarchy)
                        {
                            feasibleCards.Add(card);
                        }
                    }
                }
            }

            if (feasibleCards.Count != 0)
            {
                // One qualifying card is chosen at random, so at most one build happens per call;
                // the callback runs whether or not anything was built.
                Tile selectedTile = feasibleCards[r.Next(0, feasibleCards.Count)].mTile;
                mGame.BuildHousesAndHotel(selectedTile);
            }

            if (OnDecisionComplete != null)                
                OnDecisionComplete();
        }

        void RedeemProperties(Player player, int playerMoney, int count, List<Card> cards, DecisionComplete OnDecisionComplete)
        {           
            // Collects mortgaged cards whose redeem value fits within the cash passed in.
            List<Card> feasibleCards = new List<Card>();

            for (int i = 0; i < count; i++)
            {
                // Indexes cards from 0 to count - 1, so count must not exceed the list's length.
                if (cards[i].IsCardInMortgage() && cards[i].mProperty.mRedeemValue <= playerMoney)
                {
                    feasibleCards.Add(cards[i]);
                }
            }

            if (feasibleCards.Count != 0)
            {
                // At most one card is redeemed per call, chosen at random from those that qualify.
                Tile selectedTile = feasibleCards[r.Next(0, feasibleCards.Count)].mTile;
                mGame.RedeemCard(selectedTile);
            }

            if (OnDecisionComplete != null)
                OnDecisionComplete();
        }


        void OnRollDice()
        {
            mGame.OnRollDice();
        }

        public void OnPerformMove(Tile tile)
        {
            mCurrentTile = tile;
            Invoke("PerformMove", 2.0f);
        }

        void PerformMove()
        {
            // Reads the tile saved by OnPerformMove, because Invoke cannot pass arguments.
            Tile tile = mCurrentTile;
            Player currentPlayer = mGame.mPlayers[mGame.GetActiveID()];
            // The buyout is read from the tile's card before the type is checked.
            int buyOutAmount = tile.mCard.mProperty.mBuyout;

            // Only cities, stations and the two utilities lead to a buy or an auction; any other
            // tile type does nothing here.
            switch (tile.mTileType)
            {
                case Game.TileTypes.City:
                    OnPerformCityMove(currentPlayer, tile, buyOutAmount);
                    break;
                case Game.TileTypes.Station:
                    OnPerformStationMove(currentPlayer, tile, buyOutAmount);
                    break;
                case Game.TileTypes.ElectricCompany:
                case Game.TileTypes.Waterworks:
                    OnPerformUtilityMove(currentPlayer, tile, buyOutAmount);
                    break;
            }
        }

        void OnPerformCityMove(Player player, Tile tile, int buyOutAmount)
        {
            // The comparison is strict, so cash equal to the price goes to auction: with 200 cash
            // and a 200 buyout the tile is auctioned.
            bool canBuy = player.mMoney > buyOutAmount;

            if (canBuy)
                OnBuySite(tile);            
            else
                OnAuctionSite(tile, player);
        }

        void OnPerformStationMove(Player player, Tile tile, int buyOutAmount)
        {
            // Same rule as for cities: buy only with cash strictly above the buyout.
            bool canBuy = player.mMoney > buyOutAmount;
            if (canBuy)
                OnBuySite(tile);            
            else
                OnAuctionSite(tile, player);
        }

        void OnPerformUtilityMove(Player player, Tile tile, int buyOutAmount)
        {
            // Same strict rule as for cities and stations.
            bool canBuy = player.mMoney > buyOutAmount;
            if (canBuy)
                OnBuySite(tile);
            else
                OnAuctionSite(tile, player);
        }

        void OnBuySite(Tile tile)
        {            
            // The game's current tile id is set first, so that the buy call that follows acts on
            // this tile.
            mGame.SetCurrentTileID(tile.GetID());

            if (tile.mTileType == Game.TileTypes.City)
                mGame.BuySite();
            else if (tile.mTileType == Game.TileTypes.Station)
                mGame.BuyStation();
            else if (tile.mTileType == Game.TileTypes.ElectricCompany || tile.mTileType == Game.TileTypes.Waterworks)
                mGame.BuyUtility();
        }

        void OnAuctionSite(Tile tile, Player player)
        {
            // The tile id is set before the auction starts for the same reason as in OnBuySite;
            // the player argument is not used.
            mGame.SetCurrentTileID(tile.GetID());
            mGame.AuctionSite();
        }


        /// <summary>
        /// This method is workaround to computationally more expensive task of maintaining clientside and serverside decider scenes in a multiplayer game at
        /// the expense of ineffectual code coupling. The alternative to the workaround would have involved AI code replication and version 
        /// control issues.
        /// It is the URGENCY of matching the NetworkFlowRate of a multiplayer game that led me to such a counter intuitive design.
        /// For ex, in multiplayer game it is workable to offer trade on behalf of a remote player so it does not necessitate the need to code
        /// for simulated AI decision making.
        /// At the same time, for offline single player game mode, we need an actor (an AI) to offer trade and other forms of decisions, along with
        /// a mechanism to ensure that the lowered FPS (as a result of performing these additional dynamic computations) of the game does not 
        /// cause any bugs.
        /// </summary>
        /// <param name="initiatorID"></param>
        /// <param name="deciderCards"></param>
        /// <param name="initiatorMoney"></param>
        /// <param name="deciderID"></param>
        /// <param name="initiatorCards"></param>
        /// <param name="deciderMoney"></param>
        /// <param name="OnJobComplete"></param>
        public void DecideOnTrade(int initiatorID, List<Card> deciderCards, int initiatorMoney, 
            int deciderID, List<Card> initiatorCards, int deciderMoney, JobQueueComplete OnJobComplete = null)
        {
            // Accesses mPlayers at both ids, so both must be valid player indexes.
            Debug.Log("DecideOnTrade called: Initiator - " + mGame.mPlayers[initiatorID].mName + "; Decider - " + mGame.mPlayers[deciderID].mName);            
            // MEANT TO SYNC THE TRADE SCENE
            mGame.mTradeDecision.OnLoadTradeOffer(initiatorID, deciderCards, initiatorMoney, deciderID, initiatorCards, deciderMoney);

            // Card values below count each card at its mortgage value, not at its buyout.
            int initiatorCardSize = initiatorCards.Count;
            int deciderCardSize = deciderCards.Count;

            Debug.Log("InitiatorMoney: " + initiatorMoney);
            Debug.Log("DeciderMoney: " + deciderMoney);

            // THE FOLLOWING METADATA IS REQUIRED FOR DEAL STRATEGIES
            bool isContainingACardFromDeciderGroup = false;
            bool canSendMoneyToDecider = false;

            // ADD PROPERTY VALUE OF ALL CARDS IN INITIATOR CARDS
            int initiatorCardValue = 0;
            // Example: two initiator cards with mortgage values 100 and 60 give 160.
            for (int i = 0; i < initiatorCardSize; i++)
            {
                initiatorCardValue += initiatorCards[i].mProperty.mMortgageValue;                
            }
            Debug.Log("InitiatorCardValue: " + initiatorCardValue);

            // ADD PROPERTY VALUE OF ALL CARDS IN DECIDER CARDS
            int deciderCardValue = 0;
            // While totalling, this loop also checks each decider-side card's group against the
            // decider's own holdings.
            for (int i = 0; i < deciderCardSize; i++)
            {
                deciderCardValue += deciderCards[i].mProperty.mMortgageValue;
                
                // Counts every card the decider owns in the same group as this card, whatever its
                // state.
                List<Card> subsetList = mGame.mPlayers[deciderID].mOwnedCards.FindAll(delegate (Card t)
                {
                    return t.mTile.mGroup == deciderCards[i].mTile.mGroup;
                });

                Debug.Log("Subset Count: " + subsetList.Count);
                // IF AI OWNS MORE THAN ONE PROPERTY FROM THE DECIDER GROUP
                if (subsetList.Count > 1)
                {
                    // Set when the decider owns two or more cards of that group; once set, it
                    // stays true for the rest of the loop.
                    isContainingACardFromDeciderGroup = true;
                }
                Debug.Log("Decider Card Value: " + deciderCardValue);
            }
            Debug.Log("Decider Card Value Total: " + deciderCardValue);

            // INITIATOR FUNDS
            int initiatorNetworth = initiatorCardValue + initiatorMoney;
            // decider FUNDS
            int deciderNetworth = deciderCardValue + deciderMoney;

            Debug.Log("Initiator Networth: " + deciderNetworth);
            Debug.Log("Decider Networth: " + initiatorNetworth);

            // A decider with less than 100 cash makes the decision more lenient through the
            // beConsiderate argument.
            if (mGame.mPlayers[deciderID].mMoney < 100)
            {
                canSendMoneyToDecider = true;
            }
            // The decider's total goes into the first parameter, named initiatorNetworth, and the
            // initiator's total goes into the second.
            DecideDealMerit(deciderNetworth, initiatorNetworth, isContainingACardFromDeciderGroup, initiatorID, deciderID,
                canSendMoneyToDecider, OnJobComplete);
        }

        void DecideDealMerit(int initiatorNetworth, int deciderNetworth, 
            bool hasGroupFlag, int initiatorID, int deciderID, bool beConsiderate, JobQueueComplete OnJobComplete = null)
        {
            // Starts at 100 but is overwritten in whichever branch runs, since the two conditions
            // cover every case.
            float deltaDifference = 100.0f;
            // Okay is the starting grade. No branch leaves it unchanged, because each branch ends
            // in a final else or in a >= test.
            Deal currentDeal = Deal.IsOkayDeal;

            // Favors the decider. THIS PROPERTY BECAUSE OF ITS EFFECT OF FAVORING THE AIDECIDER IS REFERRED TO AS aggression
            if (deciderNetworth > initiatorNetworth)
            {
                Debug.Log("InitiatorNetworth is more than DeciderNetworth");
                deltaDifference = deciderNetworth - initiatorNetworth;
                // The difference is divided by the integer-truncated average. Example: 300 against
                // 250 gives 50 * 100 / 275, about 18.2 percent.
                float numPercent = deltaDifference * 100 / ((initiatorNetworth + deciderNetworth) / 2);
                Debug.Log("Percent: " + numPercent);
                // With the group flag, the thresholds are stricter: under 10 percent is bad, under
                // 20 okay, under 40 good, and 40 or more very good.
                if (hasGroupFlag)
                {
                    // hasGroupFlag situation is when the initier trades/promises a card that will
                    // complete the group of the AIDecider


                    // IF THE DECIDER AI DECLARES A TRADE GOOD ONCE IT HAS A GROUP, THEN INITIATOR ONLY ENDS UP GETTING MONEY
                    // FROM draw LODGING INTO UNDESERVING GROUPS
                    // THEN THE ULTIMATE WINNER IS THE PLAYER WHO HASN'T OWNED ANY CARDS FROM GROUPS IN THE INITIER PORTFOLIO

                    // OBJECTIVE:
                    // WHEN THE DECIDER OBTAINS A GROUP, IT SHOULD BE BETWEEN SAY 1 - 50% GOOD
                    // WHEN AN INITIATOR HAS MORE THAN 2 HOUSES/HOTELS WHEN THE GROUP ISN'T OWNED
                    if (numPercent < 10f)
                        currentDeal = Deal.IsBadDeal;
                    else if(numPercent < 20f)
                        currentDeal = Deal.IsOkayDeal;
                    else if(numPercent < 40f)
                        currentDeal = Deal.IsGoodDeal;
                    else if (numPercent >= 40f)
                        currentDeal = Deal.IsVeryGoodDeal;
                }
                else
                {
                    // Without the flag, every gap in this branch grades at least okay: under 10 is
                    // okay, under 20 good, and 20 or more very good.
                    if (numPercent < 10f)
                        currentDeal = Deal.IsOkayDeal;
                    else if (numPercent < 20f)
                        currentDeal = Deal.IsGoodDeal;
                    else if (numPercent >= 20f)
                        currentDeal = Deal.IsVeryGoodDeal;
                }
            }
            else if (initiatorNetworth >= deciderNetworth)
            {
                // This branch also covers equal totals, which give 0 percent.
                Debug.Log("InitiatorNetworth is less than DeciderNetworth");
                deltaDifference = initiatorNetworth - deciderNetworth;
                // Same formula as above, with the roles swapped.
                float numPercent = deltaDifference * 100 / ((initiatorNetworth + deciderNetworth) / 2);
                Debug.Log("Percent: " + numPercent);
                // A gap under 10 percent grades okay, or bad when the group flag is set; 10
                // percent or more is always bad.
                if (numPercent < 10f)
                {
                    if (!hasGroupFlag)
                        currentDeal = Deal.IsOkayDeal;
                    else
                        currentDeal = Deal.IsBadDeal;
                }
                else
                    currentDeal = Deal.IsBadDeal;
            }

            // Raises the grade one step when the decider is short of cash, with very good as the
            // ceiling.
            if (beConsiderate)
            {
                if (currentDeal != Deal.IsVeryGoodDeal)
                {
                    Debug.Log("AI wants to consider taking the deal.");
                    // Relies on the enum order: bad becomes okay, okay becomes good, and good
                    // becomes very good.
                    currentDeal += 1;
                }
            }


            // Stored before the delay so that AcceptOffer or DeclineOffer can run it two seconds
            // later.
            mTradeJobComplete = OnJobComplete;
            if (IsDealFeasible(initiatorID, deciderID, currentDeal))
            {
                Debug.Log("AI Accepted Trade");
                Invoke("AcceptOffer", 2.0f);
            }
            else
            {
                Debug.Log("AI Declined Trade");
                Invoke("DeclineOffer", 2.0f);
            }
        }

        void AcceptOffer()
        {
            // The trade scene acts on the offer loaded by OnLoadTradeOffer in DecideOnTrade, and
            // only after that is the job callback run.
            mGame.mTradeDecision.OnAcceptTradeOffer();

            if (mTradeJobComplete != null)
                mTradeJobComplete();
        }

        void DeclineOffer()
        {
            mGame.mTradeDecision.OnDeclineTradeOffer();

            if (mTradeJobComplete != null)
                mTradeJobComplete();
        }

        bool IsDealFeasible(int initiatorID, int deciderID, Deal currentDeal)
        {
            // NOTE: THE DECIDER IS THE WEAKER OF THE TWO PLAYERS IN TERMS OF NET WORTH!!!
            // OKAY DEAL IS A COMPROMISE, A GOOD DEAL IS A BETTER STRATEGY AND AN EXCESS GROUP CHANCE CARD
            // WHEREAS IF THE AI DECIDER IS IN A GOOD STATE i.e. HAS A DISPROPORTIONALLY HIGH FUND TO CARDS RATIO
            // THEN IT TOO RESORTS TO A GOOD DEAL
            if (currentDeal == Deal.IsBadDeal)
            {
                // Only good and very good grades are always accepted; an okay grade depends on who
                // needs money.
                Debug.Log("AI determined this is a bad deal");
                return false;
            }

            if (currentDeal == Deal.IsOkayDeal)
            {
                // The initiator's need is checked first, so when both players need money an okay
                // deal is declined.
                if (mGame.mPlayers[initiatorID].NeedsMoney())
                {
                    Debug.Log("AI determined this is an okay deal. AI also recognizes initiator player needs money");
                    return false;
                }
                else if (mGame.mPlayers[deciderID].NeedsMoney())
                {
                    Debug.Log("AI determined this is an okay deal. AI recognizes it needs money for further rounds");
                    return true;
                }
                Debug.Log("AI determined this is an okay deal");
                return false;
            }
            
            if (currentDeal == Deal.IsGoodDeal)
            {
                Debug.Log("AI determined this is a good deal");
                return true;
            }

            if (currentDeal == Deal.IsVeryGoodDeal)
            {
                Debug.Log("AI determined this is a very good deal");
                return true;
            }

            return false;
        }
        #endregion

        #region AI Reactive Responses
        public void DecideOnPayOrTakeAChance()
        {
            // r.Next(0, 10) returns 0 to 9, so a roll under 3 pays the fine three times in ten,
            // and only with more than 10 cash.
            int roll = r.Next(0, 10);
            if (mAIPlayer.mMoney > 10 && roll < 3)
                mGame.PayCC10Fine();
            else
                mGame.TakeAChance();
        }

        public void OnTurnComplete()
        {
            // The same two-second delay as the other steps, so the end of the turn is not instant.
            Invoke("EndTurn", 2.0f);
        }

        void EndTurn()
        {
            // Passes false to AIEndTurn.
            mGame.AIEndTurn(false);
        }

        void DeclareBankruptcy()
        {
            mGame.AIDeclareBankruptcy();
        }

        void RecoverMoney(DecisionComplete OnDecisionComplete)
        {
            // LIQUIDATION CALL IS STRICTLY MADE WHEN CAN BE SOLVENT
            int houseCount = mAIPlayer.GetHouseCount();
            int hotelCount = mAIPlayer.GetHotelCount();

            // Hotels are sold before houses, and houses before any mortgage, so mortgaging happens
            // only once no buildings are left.
            if (hotelCount > 0)
            {
                RecoverMoneyBySellingHotels(OnDecisionComplete);
            }
            else if (houseCount > 0)
            {
                RecoverMoneyBySellingHouses(OnDecisionComplete);
            }
            else
            {
                RecoverMoneyByMortgage(OnDecisionComplete);
            }
        }

        /// <summary>
        /// RECOVER THE MAXIMUM POSSIBLE HOTEL AMOUNT OVER A SINGLE ITERATION
        /// WORKS BECAUSE OF THE INVOCATION MECHANISM OF THIS FUNCTION
        /// </summary>
        void RecoverMoneyBySellingHotels(DecisionComplete OnDecisionComplete)
        {
            // Only hotel cards where selling keeps the owner's buildings even are considered.
            int cardCount = mAIPlayer.mOwnedCards.Count;

            List<Card> filteredCards = mAIPlayer.mOwnedCards.FindAll(delegate (Card t)
            {
                return t.HasHotel() && mAIPlayer.IsHouseSellSymmetricallyValid(t, mAIPlayer.mOwnedCards);
            });

            cardCount = filteredCards.Count;


            // Picks the candidate with the highest demolition value; because the test is strict,
            // the earliest card wins a tie.
            int maxDemolitionValue = 0;
            Card maxDemolitionCard = null;
            for (int i = 0; i < cardCount; i++)
            {
                int demolition = filteredCards[i].mProperty.mDemolition;
                if (demolition > maxDemolitionValue)
                {
                    maxDemolitionValue = demolition;
                    maxDemolitionCard = filteredCards[i];
                }
            }

            // Sells one building per pass; RecoveredAmount decides whether another pass follows.
            mGame.SellHousesAndHotel(maxDemolitionCard.mTile);

            RecoveredAmount(OnDecisionComplete);
        }

        void RecoverMoneyBySellingHouses(DecisionComplete OnDecisionComplete)
        {
            int cardCount = mAIPlayer.mOwnedCards.Count;

            List<Card> filteredCards = mAIPlayer.mOwnedCards.FindAll(delegate (Card t)
            {
                return t.HasHouses() && mAIPlayer.IsHouseSellSymmetricallyValid(t, mAIPlayer.mOwnedCards);
            });

            cardCount = filteredCards.Count;


            int maxDemolitionValue = 0;
            Card maxDemolitionCard = null;
            for (int i = 0; i < cardCount; i++)
            {
                // For houses, the card's construction value is the ranking key, not its demolition
                // value.
                int demolition = filteredCards[i].mProperty.mConstruction;
                if (demolition > maxDemolitionValue)
                {
                    maxDemolitionValue = demolition;
                    maxDemolitionCard = filteredCards[i];
                }
            }

            mGame.SellHousesAndHotel(maxDemolitionCard.mTile);

            RecoveredAmount(OnDecisionComplete);
        }

        /// <summary>
        /// Recovery process by mortgaging
        /// Method - Similar to Recover Money by selling houses and hotels
        /// </summary>
        void RecoverMoneyByMortgage(DecisionComplete OnDecisionComplete)
        {
            int cardCount = mAIPlayer.mOwnedCards.Count;

            // Only cards still in play can be mortgaged, so cards that are already mortgaged are
            // skipped.
            List<Card> filteredCards = mAIPlayer.mOwnedCards.FindAll(delegate (Card t)
            {
                return t.IsCardInPlay();
            });

            cardCount = filteredCards.Count;


            int maxBuyOutValue = 0;
            Card maxBuyoutCard = null;
            for (int i = 0; i < cardCount; i++)
            {
                // Mortgages the in-play card with the highest buyout.
                int buyout = filteredCards[i].mProperty.mBuyout;
                if (buyout > maxBuyOutValue)
                {
                    maxBuyOutValue = buyout;
                    maxBuyoutCard = filteredCards[i];
                }
            }

            // One mortgage per pass, like the sales above.
            mGame.MortgageCard(maxBuyoutCard.mTile);

            RecoveredAmount(OnDecisionComplete);
        }

        void RecoveredAmount(DecisionComplete OnDecisionComplete)
        {
            // Loops until cash is no longer negative: each pass sells or mortgages one item, then
            // waits one second before the next. Example: at -150, selling one hotel for 100 leaves
            // -50, so one more pass runs.
            if (mAIPlayer.mMoney < 0)
            {
                StartCoroutine(RecoverMoneyRoutine(OnDecisionComplete));
            }
            else if (OnDecisionComplete != null)
                OnDecisionComplete();
        }

        IEnumerator RecoverMoneyRoutine(DecisionComplete OnDecisionComplete)
        {
            // The one-second wait spreads the sales over frames instead of running them all in one
            // call.
            yield return new WaitForSeconds(1.0f);
            RecoverMoney(OnDecisionComplete);
        }
        #endregion

        #region Multiplayer Callbacks

        public void OnTradedMortgagedProperty(int id)
        {
            Debug.Log("Ai traded mortgaged property");
            // Passes the given id to AIKeepSitesMortgaged.
            mGame.AIKeepSitesMortgaged(id);
        }
        #endregion

    }
}
