/*
 * Integer ids used with Signal.Register, Unregister and Emit. Each group has its own hundred:
 * GamePlay 100s, Bot 200s, Player 300s and Building 400s. A new id placed at the next free number
 * of its group stays unique. These are const values, so callers compile the numbers in and need
 * rebuilding if they change.
 */
namespace Bratenor.Game.Signal
{
    /// <summary>
    /// The ids of every signal, grouped by who raises them; each value is unique.
    /// </summary>
    public static class SignalIdentifiers
    {
        public static class GamePlay
        {
            public const int GameStarted = 100;
            public const int GameOver = 101;
            public const int BoostScale = 102;
            public const int CoinUpdated = 103;
            public const int SwitchToCoinScreen = 104;
        }

        public static class Bot
        {
            public const int BotDead = 200;
            public const int BotRespawned = 201;
            public const int BotOnTop = 202;
            public const int CreateBots = 203;
            public const int RespawnBot = 204;
        }

        public static class Player
        {
            public const int PlayerDead = 300;
            public const int PlayerRespawned = 301;
            public const int KillCountUpdate = 302;
            public const int LevelUp = 303;
            public const int TimeUp = 304;
        }

        public static class Building
        {
            public const int BuildingEaten = 400;
            public const int RespawnBuilding = 401;
        }
    }
}
