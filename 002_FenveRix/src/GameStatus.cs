/*
 * Holds one snapshot of a player's game: map, server location, host, player and game names, plus
 * session and server ids. The constructor fills it once and the getters read it back; with no
 * setters, ChatUser.SetGameStatus swaps in a whole new object.
 */
namespace FenveRix
{
    public class GameStatus
    {
        /// <summary>
        /// The default constructor leaves these strings null and the ids 0, which is the empty
        /// status each new ChatUser starts with.
        /// </summary>
        private string gameName;
        private string mapName;
        private string serverLocation;
        private string hostName;
        private string playerName;
        private int gameSessionId;
        private int serverId;

        // default constructor
        public GameStatus()
        {
        }

        // cosntructor with initializing
        public GameStatus(string mapName,
                        string serverLocation,
                        string hostName,
                        string playerName,
                        string gameName,
                        int gameSessionId,
                        int serverId)
        {
            this.mapName = mapName;
            this.serverLocation = serverLocation;
            this.hostName = hostName;
            this.playerName = playerName;
            // gameName is the fifth constructor argument, after playerName, so callers must follow
            // the parameter order.
            this.gameName = gameName;
            this.gameSessionId = gameSessionId;
            this.serverId = serverId;
        }

        // public getter methods
        public string GetGameName()
        {
            return gameName;
        }

        public string GetMapName()
        {
            return mapName;
        }

        public string GetServerLocation()
        {
            return serverLocation;
        }

        public string GetHostName()
        {
            return hostName;
        }

        public string GetPlayerName()
        {
            return playerName;
        }

        public int GetGameSessionId()
        {
            return gameSessionId;
        }

        public int GetServerId()
        {
            return serverId;
        }


    }
}
