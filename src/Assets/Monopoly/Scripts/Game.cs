/*
 * Defines the shared vocabulary and card data for a property-trading board game. The serializable
 * Game class only nests enums for game modes, colour groups, in-game action modes, log event
 * kinds, tile kinds, owners and card state. Property is a plain serializable record of one tile's
 * card values, typed with Game.TileTypes and Game.Group. There are no methods and no shared
 * runtime state.
 */
using UnityEngine;
using SimpleJSON;
using TMPro;
using Random = System.Random;

namespace GARTAREN.Eleven.Monopoly {
    [System.Serializable]
    public class Game
    {
        public enum GameMode {
            Singleplayer,
            LocalMultiplayer,
            OnlineMultiplayer,
            PrivateMultiplayer
        }

        public enum Group
        {
            Brown,
            Cyan,
            Pink,
            Orange,
            Red,
            Yellow,
            Green,
            Blue,
            Utility,
            None
        }

        public enum IngameMode
        {
            None,
            Build,
            Sell,
            Mortgage,
            Redeem,
            Auction
        }

        /// <summary>
        /// Values number from 0 in declared order, so inserting or reordering entries changes the
        /// stored numbers of every later value wherever they are kept as integers.
        /// </summary>
        public enum LogType
        {
            Roll,
            RolledDouble,
            BoughtCity,
            BuiltHouse,
            BuiltHotel,
            BoughtUtility,
            SoldHouse,
            SoldHotel,
            SoldUtility,
            BoughtStation,
            Chance, CommunityChest, Jail, GoToJail,
            Salary, Restroom, PayRent, IncomeTax, SuperTax, Overspeeding,
            /// <summary>
            /// Each deck gets sixteen distinct values, Chance0 to Chance15 and CommunityChest0 to
            /// CommunityChest15, one per card index.
            /// </summary>
            Chance0, Chance1, Chance2, Chance3, Chance4, Chance5, Chance6, Chance7, Chance8, Chance9, Chance10, Chance11, Chance12, Chance13, Chance14, Chance15,
            CommunityChest0, CommunityChest1, CommunityChest2, CommunityChest3, CommunityChest4, CommunityChest5, CommunityChest6, CommunityChest7, CommunityChest8, CommunityChest9, CommunityChest10, CommunityChest11, CommunityChest12, CommunityChest13, CommunityChest14, CommunityChest15,
            Mortgage, Redeem,
            Pay10, TookAChance,AuctionWon, JailFine100, JailCardUse, JailFine50,
            RedeemAll, KeepMortgaged,
            TradedCard
        }

        public enum TileTypes
        {
            City,
            Chance,
            Station,
            IncomeTax,
            CommunityChest,
            ElectricCompany,
            Waterworks,
            SuperTax,
            Jail,
            Restroom,
            GotoJail,
            Go
        }

        public enum Owner
        {
            Player1,
            Player2,
            Player3,
            Player4,
            Player5,
            Player6,
            /// <summary>
            /// Player1 to Player6 take ordinals 0 to 5, so Banker is 6 and sits after every player
            /// slot.
            /// </summary>
            Banker
        }

        public enum CardState {
            InPlay,
            InMortgage
        }
    }

    [System.Serializable]
	public class Property {
        // Card Explaination Data
        public int                      mID;
        public Game.TileTypes           mType;
        public string                   mName;

        public int                      mBuyout;                    // Cost of initial purchase
        public int                      mMortgageValue;
        public int                      mRedeemValue;
        /// <summary>
        /// The array length is not fixed here; it is set by whatever data fills the record.
        /// </summary>
        public int[]                    mRentValues;

        public int                      mConstruction;      // Cost to build a residential/industrial building
        public int                      mDemolition;        // Cost to demolish a residential/industrial building

        /// <summary>
        /// Uses the Game.Group enum, which includes Utility and None besides the eight colour
        /// groups.
        /// </summary>
        public Game.Group               mGroup;
    }
}
