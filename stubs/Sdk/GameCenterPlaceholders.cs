// PLACEHOLDER: empty declarations so the game's build reaches member errors; replaced by the GameCenter/iCloud stand-ins.
using UnityEngine;

public class GameCenterBinding : MonoBehaviour { }
public class GameCenterManager : MonoBehaviour { }
public class GameCenterMultiplayerBinding : MonoBehaviour { }
public class GameCenterMultiplayerManager : MonoBehaviour { }
public class GameCenterScore : MonoBehaviour { }
public class iCloudBinding : MonoBehaviour { }
public enum GameCenterLeaderboardTimeScope { }
