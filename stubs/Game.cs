// Stand-in for the game's own classes: the GameManager, the game state and the players, who move unless giant.
using UnityEngine.Localization.Settings;

public class GameState
{
    public enum EGameState { PLAY, MEETING }
    public EGameState Current { get; set; }
}

public class GameManager
{
    public static GameState State { get; set; }
    public static GameManager Instance { get; private set; }
    public int Score { get; set; }
    public int MaxScore { get; set; }

    public void Spawned() => On.GameManager.RunSpawned(this);

    internal void OwnSpawned()
    {
        Instance = this;
        LocalizationSettings.StringDatabase.Reload();
    }
}

public struct PlayerRef
{
    public int PlayerId;
}

public class PlayerEffectManager
{
    public bool Giant { get; set; }
}

public class PlayerController
{
    public PlayerRef Ref;
    public PlayerEffectManager PlayerEffectManager { get; } = new PlayerEffectManager();
    public float Moved { get; private set; }

    public bool CanMove() => On.PlayerController.RunCanMove(this);
    public void Move(float speed) => On.PlayerController.RunMove(this, speed);

    // The game freezes giants.
    internal bool OwnCanMove() => !PlayerEffectManager.Giant;

    internal void OwnMove(float speed)
    {
        if (CanMove()) Moved += speed;
    }
}
