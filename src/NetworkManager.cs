/*
 * Keeps one static Socket.IO connection to the game server. Connect builds it with WebSocket
 * transport, no automatic reconnection and auth query parameters, and Disconnect removes it
 * through destroyManager. The library callbacks OnServerConnect, OnServerDisconnect and OnError
 * keep isConnected and the error strings current and raise the static events. OnServerEvent parses
 * each "serverEvent" payload, and interpreteServerEvent copies its fields into User, Game, Friends
 * and VersionController before raising onServer with a type string. Outgoing messages leave as
 * "clientEvent" through say. Unless dontCheckAppPause is set, OnApplicationPause closes the link
 * on each pause or resume and sets appPaused, which blocks Connect and inbound dispatch while it
 * is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using PlatformSupport.Collections.ObjectModel;
using System;
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// The single live SocketManager, or null between destroyManager and the next Connect; Connect
    /// destroys any previous one before building a new one, so at most one exists.
    /// </summary>
    private static SocketManager manager;
    private static SocketOptions options;
    /// <summary>
    /// True from the library's Connect event until its Disconnect event; say drops messages while
    /// it is false. destroyManager does not reset it.
    /// </summary>
    public static bool isConnected;
    /// <summary>
    /// Set by OnApplicationPause; while true, Connect returns without connecting, and OnServerEvent
    /// and OnError skip their dispatch.
    /// </summary>
    public static bool appPaused;
    /// <summary>
    /// When true, OnApplicationPause does nothing and OnServerDisconnect does not raise
    /// onDisconnect.
    /// </summary>
    public static bool dontCheckAppPause;
    /// <summary>
    /// Short code for the last recognised transport failure, "serverdown" or "internetdown", passed
    /// to onServerError; cleared on each successful connect and left unchanged by unrecognised
    /// errors.
    /// </summary>
    public static string internalError = string.Empty;
    /// <summary>
    /// Raw message text of the most recent error that carried one.
    /// </summary>
    public static string ierror = string.Empty;
    public delegate void onConnectEvent();
    public static event onConnectEvent onConnect;

    public delegate void onDisconnectEvent();
    public static event onDisconnectEvent onDisconnect;

    public delegate void onAuthRejectedEvent(string reason);
    public static event onAuthRejectedEvent onAuthRejected;

    public delegate void onServerEvent(string type);
    public static event onServerEvent onServer;

    public delegate void onServerErrorEvent(string type);
    public static event onServerErrorEvent onServerError;

    public delegate void onAppPausedEvent();
    public static event onAppPausedEvent onAppPaused;

    void Awake()
    {
        // Each event gets an empty handler here so the bare Invoke calls elsewhere in the class
        // never meet a null delegate, which would throw NullReferenceException.
        onServerError += OnServerErrorSilence;
        onConnect += OnConnectSilence;
        onDisconnect += onDisconnectSilence;
        onServer += onServerEventSilence;
        onAppPaused += onAppPausedSilence;
        onAuthRejected += onAuthRejectedSilence;
    }
    void OnApplicationPause(bool paused)
    {
        if (dontCheckAppPause)
        {
            return;
        }
 
        if (!paused)
        {
            FBManager.activate();
        }   

        // The suspend notice is emitted straight on the socket rather than through say, so it goes
        // out whenever a manager exists, even if isConnected is false.
        if (paused)
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("type", "suspend");
            if (manager != null)
            {
                manager.Socket.Emit("clientEvent", obj);
            }
        }

		// Reached on both pause and resume, so the link is closed either way; a new Connect call
		// is needed afterwards, and it only proceeds once appPaused is set false below.
		Disconnect();

        print("appPaused degisti " + paused.ToString());

        // Set before the event so onAppPaused listeners read the new value.
        appPaused = paused;

        onAppPaused.Invoke();
    }

    private static void OnConnectSilence()
    {
    }

    private static void OnServerErrorSilence(string type)
    {
    }

    private static void onDisconnectSilence()
    {
    }

    private static void onServerEventSilence(string type)
    {
    }

    private static void onAppPausedSilence()
    {
    }

    private static void onAuthRejectedSilence(string reason)
    {
    }
    
    /// <summary>
    /// Tears down any existing manager, then builds and opens a new one for the URL in
    /// GameSettings.pack. The outcome arrives later through OnServerConnect and then the server's
    /// "connected" event, or through OnError. Does nothing while appPaused is true.
    /// </summary>
    public static void Connect(string authtoken, string isdebug)
    {
        if (appPaused)
        {
            return;
        }
         
        if (manager != null)
        {
            destroyManager();
        }

        print("trying to connect... ");

        options = new SocketOptions();
        // With AutoConnect off, nothing is sent until manager.Open at the end, so every handler
        // below is registered before the first packet can arrive.
        options.AutoConnect = false;
        // With library reconnection off, the only way back after any drop is another Connect call.
        options.Reconnection = false;
        
        // optinal: don't use long - polling
        options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;

        // send authtoken with isdebug
        options.AdditionalQueryParams = new ObservableDictionary<string, string>();

        // These three values travel as query parameters on the handshake; the token is first
        // passed through GameUtils.getSaltedAuthkey.
        options.AdditionalQueryParams.Add("isdebug", isdebug);

        options.AdditionalQueryParams.Add("authtoken", GameUtils.getSaltedAuthkey(authtoken));

        options.AdditionalQueryParams.Add("did", SystemInfo.deviceUniqueIdentifier);

        manager = new SocketManager(new System.Uri(GameSettings.pack["serverUrl"].str), options);

        // json'i serveri'in anlayacagi sekilde parse etmek
        manager.Socket.AutoDecodePayload = false;

        // app events
        manager.Socket.On(SocketIOEventTypes.Error, new SocketIOCallback(OnError), false);
        manager.Socket.On(SocketIOEventTypes.Connect, new SocketIOCallback(OnServerConnect), false);
        manager.Socket.On(SocketIOEventTypes.Disconnect, new SocketIOCallback(OnServerDisconnect), false);

        // server-side events
        manager.Socket.On("serverEvent", new SocketIOCallback(OnServerEvent), false);

        // daima application.quit ile ayriliyor oyunculardan
        BestHTTP.HTTPUpdateDelegator.OnBeforeApplicationQuit = () =>
		{
            // The quit is cancelled so the quit notice and teardown run first. Disconnect clears
            // this hook inside destroyManager, so the Application.Quit below does not re-enter
            // this lambda.
            Application.CancelQuit();
            
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		    obj.AddField("type", "quit");
		    // say only sends while isConnected, so the quit notice is dropped if the socket never
		    // finished connecting.
		    say(obj);
            
            Disconnect();
            
            Application.Quit();

			return false;
		};

        manager.Open();
    }

    /// <summary>
    /// Does nothing when no manager exists, so repeated calls after the first have no effect.
    /// </summary>
    public static void Disconnect()
    {
        if (manager != null)
        {
            destroyManager();
        }
    }

    private static void destroyManager()
    {
        // The quit hook is cleared first, so quitting after teardown no longer tries to send a
        // quit notice through a removed manager.
        BestHTTP.HTTPUpdateDelegator.OnBeforeApplicationQuit = null;
        manager.Close();
        // Unregisters the event handlers set up in Connect before the reference is dropped.
        manager.Socket.Off();
        manager = null;
        print("Manager has destroyed");
    }

    /// <summary>
    /// Sends data as a "clientEvent"; while isConnected is false the message is discarded without
    /// queueing or error.
    /// </summary>
    public static void say(JSONObject data)
    {
        if (isConnected)
        {
            manager.Socket.Emit("clientEvent", data);
        }
    }

    /// <summary>
    /// The switch only logs, and the message text is sorted into internalError. Example: a message
    /// containing "No such host is known" ends in onServerError("internetdown"), while any other
    /// text reuses whatever internalError already held, which is empty after a successful connect.
    /// </summary>
    private static void OnError(Socket socket, Packet packet, params object[] args)
    {
        Error error = args[0] as Error;

        switch (error.Code)
        {
            case SocketIOErrors.User:
                Debug.Log("Exception in an event handler!");
                break;
            case SocketIOErrors.Internal:
                Debug.Log("Internal error!");
                break;
            default:
                Debug.Log("Server error!");
                break;
        }

        if (error.Message != null)
        {
            ierror = error.Message;

            if (error.Message.Contains("TCP Stream closed unexpectedly by the remote server"))
            {
                // suanda sunucu ayakta degil ise mesaji bu oluyor
                internalError = "serverdown";
            }
            else if (error.Message.Contains("No such host is known"))
            {
                // suanda internet yok veya domain yanlis,
                internalError = "internetdown";
            }
        }
        
        // neyse olan error dusuresi bu, connection'i kapattyor, kapa kapa...
        if (!appPaused)
        {
            Disconnect();
            onServerError.Invoke(internalError);
        }       
    }

    /// <summary>
    /// This marks the transport-level connect only; onConnect is raised later, by the server's
    /// "connected" event in interpreteServerEvent.
    /// </summary>
    private static void OnServerConnect(Socket socket, Packet packet, params object[] args)
    {
        internalError = string.Empty;
        isConnected = true;
        Debug.Log("Connected");
    }

    private static void OnServerDisconnect(Socket socket, Packet packet, params object[] args)
    {
        Debug.Log("Server Disconnected");
        // Cleared even when dontCheckAppPause suppresses the event below.
        isConnected = false;

        if (dontCheckAppPause)
        {
            return;
        }      

        onDisconnect.Invoke();
    }

    private static void OnServerEvent(Socket socket, Packet packet, params object[] args)
    {
        // With AutoDecodePayload off, Payload is the raw JSON text of the Socket.IO event array,
        // with the event name at index 0 and the data object, read below, at index 1.
        JSONObject pack = new JSONObject(packet.Payload, 4, false, false);

        string type = pack[1].GetField("type").str;
        // The type is read even when paused, but nothing is applied or raised then, so events
        // received during a pause are lost.
        if (!appPaused)
        {
            interpreteServerEvent(type, pack[1]);
        }   
    }

    /// <summary>
    /// Copies payload fields into static game state before raising the matching event, so listeners
    /// read fresh values. Most types pass through unchanged, but bestPlayersDataArrived and
    /// appFriendsDataArrived are raised as "bestPlayersArrived" and "friendsArrived". Unknown types
    /// are ignored.
    /// </summary>
    private static void interpreteServerEvent(string type, JSONObject pack)
    {
        if (type == "authRejected")
        {
            string reason = pack["reason"].str;

            onAuthRejected.Invoke(reason);
        }
        else if (type == "connected")
        {
            // Server-side acceptance: the user profile and server version are stored, then
            // onConnect fires.
            User.facebook_id = pack["userinfo"]["facebook_id"].str;
            User.first_name = pack["userinfo"]["first_name"].str;
            User.last_name = pack["userinfo"]["last_name"].str;
            User.country = pack["userinfo"]["country"].str;
            VersionController.versionServer = pack["version"].str;

            onConnect.Invoke();
        }
        else if (type == "overConnected")
        {
            // Drops the connection and asks the app to quit; destroyManager has already cleared
            // the quit hook, so no quit notice is sent.
            if (manager != null)
            {
                destroyManager();
            }       
            Application.Quit();
        }
        else if (type == "dmRequestStartGame")
        {
            onServer.Invoke(type);
        }
        else if (type == "dmRequestOwnerGaveUp")
        {
            onServer.Invoke(type);
        }
        else if (type == "dmRequestDeclinedOpponentGaming")
        {
            onServer.Invoke(type);
        }
        else if (type == "dmRequestDeclined")
        {
            onServer.Invoke(type);
        }

        else if (type == "dmRequest")
        {
            // The whole data object is kept so listeners can read any field of the request.
            Game.dmrequestData = pack;

            onServer.Invoke(type);
        }
        else if (type == "bestPlayersDataArrived")
        {
            Friends.rebuild(pack["bestPlayersData"]);

            onServer.Invoke("bestPlayersArrived");
        }
        else if (type == "appFriendsDataArrived")
        {
            Friends.rebuild(pack["appFriendsData"]);

            onServer.Invoke("friendsArrived");
        }
        else if (type == "coinsBought")
        {
            // Numbers arrive as floating point in .n, and the int cast truncates toward zero, so
            // 250.9 becomes 250.
            User.coinsBoughtAmount = (int)pack["amount"].n;
            onServer.Invoke("coinsBought");
        }
        else if (type == "postureFailArrived")
        {
            onServer.Invoke("postureFailArrived");
        }
        else if (type == "videoRewardAmountOver")
        {
            onServer.Invoke(type);
        }
        else if (type == "videoRewardAmountRevealed")
        {
            onServer.Invoke(type);
        }
        else if (type == "postureArrived")
        {
            User.state = pack["userinfo"]["state"].str;
            User.coins = (int)pack["userinfo"]["coins"].n;
            User.experience = (int)pack["userinfo"]["experience"].n;
            User.xp = (int)pack["userinfo"]["xp"].n;

            User.st = (int)pack["userinfo"]["dailyBonus"]["st"].n;
            User.dailyBonusDice1 = (int)pack["userinfo"]["dailyBonus"]["d1"].n;
            User.dailyBonusDice2 = (int)pack["userinfo"]["dailyBonus"]["d2"].n;
            User.dailyBonusAmount = (int)pack["userinfo"]["dailyBonus"]["bonus"].n;
            User.tbonustime = (int)pack["userinfo"]["dailyBonus"]["tbonustime"].n;
            
            onServer.Invoke("postureArrived");
        }
        else if (type == "game")
        {
            // Sub-dispatch on state; an unknown state raises nothing.
            if (pack["state"].str == "created")
            {
                // A fresh game: no dice, round timers or doubling amounts are read here, and
                // Game.reset is not called, unlike the recovered and playing branches.
                Game.state = "created";
                Game.id = pack["gameid"].str;
                Game.userType = (int)pack["me"].n;
                Game.roundUser = (int)pack["roundUser"].n;
                Game.cm = pack["cm"];
                Game.aUserLeftTheGame = false;

                Game.doublingRequestTime = (int)pack["doublingRequestTime"].n;

                Game.level = new Level();
                Game.level.id = pack["level"]["id"].str;
                Game.level.time = pack["level"]["time"].n;
                Game.level.coins = (int)pack["level"]["coins"].n;

                User.state = "gaming";
                User.coins = (int)pack["myProfile"]["coins"].n;
                User.experience = (int)pack["myProfile"]["experience"].n;

                Game.opponent = new Opponent();
                Game.opponent.facebook_id = pack["opponentProfile"]["facebook_id"].str;
                Game.opponent.first_name = pack["opponentProfile"]["first_name"].str;
                Game.opponent.last_name = pack["opponentProfile"]["last_name"].str;
                Game.opponent.country = pack["opponentProfile"]["country"].str;
                Game.opponent.coins = (int)pack["opponentProfile"]["coins"].n;
                Game.opponent.experience = (int)pack["opponentProfile"]["experience"].n;

                onServer.Invoke("createTheGame");
            }
            else if (pack["state"].str == "recovered")
            {
                // Rejoining a running game: takes everything the created branch takes, plus dice,
                // round timers, doubling amounts and level coins, and sets isRecovered before
                // reset and buildDices.
                Game.id = pack["gameid"].str;
                Game.userType = (int)pack["me"].n;
                Game.roundUser = (int)pack["roundUser"].n;
                Game.cm = pack["cm"];
                Game.aUserLeftTheGame = false;

                Game.doublingRequestTime = (int)pack["doublingRequestTime"].n;
                
                Game.dm = pack["dices"];
                Game.wastedRoundTime = pack["roundvars"]["wastedRoundtime"].n;
                Game.wastedDoubleTime = pack["roundvars"]["wastedDoubleTime"].n;
                Game.dicePlayed = pack["roundvars"]["dicePlayed"].b;
                Game.doubleRequestType = pack["roundvars"]["doubleRequestType"].str;
                
                Game.isRecovered = true;
                
                Game.doubleAmount = (int)pack["doubleAmounts"]["double"].n;
                Game.allAmount = (int)pack["doubleAmounts"]["all"].n;
                Game.newLevelCoins = (int)pack["levelCoinsAmount"].n;

                Game.level = new Level();
                Game.level.id = pack["level"]["id"].str;
                Game.level.time = pack["level"]["time"].n;
                Game.level.coins = (int)pack["level"]["coins"].n;

                User.state = "gaming";
                User.coins = (int)pack["myProfile"]["coins"].n;
                User.experience = (int)pack["myProfile"]["experience"].n;

                Game.opponent = new Opponent();
                Game.opponent.facebook_id = pack["opponentProfile"]["facebook_id"].str;
                Game.opponent.first_name = pack["opponentProfile"]["first_name"].str;
                Game.opponent.last_name = pack["opponentProfile"]["last_name"].str;
                Game.opponent.country = pack["opponentProfile"]["country"].str;
                Game.opponent.coins = (int)pack["opponentProfile"]["coins"].n;
                Game.opponent.experience = (int)pack["opponentProfile"]["experience"].n;

                Game.reset();

                Game.buildDices();

                onServer.Invoke("recoverTheGame");
            }
            else if (pack["state"].str == "playing")
            {
                // A new round: refreshes the round owner, timers, doubling amounts, dm and cm,
                // then calls reset and buildDices before raising "play".
                Game.state = "playing";

                Game.roundUser = (int)pack["roundUser"].n;

                Game.dicePlayed = pack["roundvars"]["dicePlayed"].b;
                Game.doubleRequestType = pack["roundvars"]["doubleRequestType"].str;
                Game.wastedRoundTime = pack["roundvars"]["wastedRoundtime"].n;
                Game.wastedDoubleTime = pack["roundvars"]["wastedDoubleTime"].n;
                
                Game.doubleAmount = (int)pack["doubleAmounts"]["double"].n;
                Game.allAmount = (int)pack["doubleAmounts"]["all"].n;

                Game.dm = pack["dices"];

                Game.cm = pack["cm"];

                Game.reset();

                Game.buildDices();

                onServer.Invoke("play");
            }
            else if (pack["state"].str == "doublingResponse")
            {
                Game.newLevelCoins = (int)pack["levelCoins"].n;
                onServer.Invoke("doublingResponse");
            }
            else if (pack["state"].str == "doubling")
            {
                Game.doubleAmount = (int)pack["amounts"]["double"].n;
                Game.allAmount = (int)pack["amounts"]["all"].n;
                Game.dtype = pack["dtype"].str;
                onServer.Invoke("doubling");
            }
            else if (pack["state"].str == "gameEnded")
            {
                Game.state = "gameEnded";
                Game.aUserLeftTheGame = pack["aUserLeftTheGame"].b;
                // The result object is filled completely and buildResult runs before listeners see
                // "gameEnded".
                Game.levelResult = new LevelResult();
                Game.levelResult.winnerUser = (int)pack["winnerUser"].n;
                Game.levelResult.winnerUserCoins = (int)pack["winnerUserCoins"].n;
                Game.levelResult.loserUserCoins = (int)pack["loserUserCoins"].n;
                Game.levelResult.levelCoins = (int)pack["levelCoins"].n;
                Game.levelResult.hasWinnerGammon = pack["hasWinnerGammon"].b;
                Game.levelResult.canRematch = pack["canRematch"].b;
                Game.levelResult.levelid = pack["levelid"].str;
                Game.levelResult.hasGameDoubled = pack["hasGameDoubled"].b;
                Game.levelResult.winnerxp = (int)pack["winnerxp"].n;
                Game.levelResult.loserxp = (int)pack["loserxp"].n;

                Game.buildResult();

                onServer.Invoke("gameEnded");
            }
            else if (pack["state"].str == "opponentPlayedDice")
            {
                onServer.Invoke("opponentDicePlayed");
            }
            else if (pack["state"].str == "opponentPlayedChecker")
            {
                // The incoming cm is applied only if Engine.validate accepts it; otherwise Game.cm
                // stays as it was and no event is raised.
                if (Engine.validate(pack["cm"]))
                {
                    Game.cm = pack["cm"];
                    onServer.Invoke("opponentCheckerPlayed");
                }
            }
            else if (pack["state"].str == "userLeftTheGame")
            {
                Game.aUserLeftTheGame = true;
                onServer.Invoke("userLeftTheGame");
            }
        }
    }
}
