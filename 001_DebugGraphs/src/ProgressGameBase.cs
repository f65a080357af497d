using UnityEngine;

/// <summary>
/// Base of the game's scripts. On Awake it links (OnLink finds its children and hooks its buttons), then runs
/// ChildAwake; Start and Update run ChildStart and ChildUpdate. A subclass that declares one of those engine
/// messages itself takes it over, as the engine calls the most derived one.
/// </summary>
public class ProgressGameBase : MonoBehaviour
{
    /// <summary> The whole persistent game state. </summary>
    public class State
    {
    }

    public static State s_gameState = new State();

    void Awake()
    {
        Link();
        ChildAwake();
    }

    void Start()
    {
        ChildStart();
    }

    void Update()
    {
        ChildUpdate();
    }

    public virtual void Link()
    {
        OnLink();
    }

    protected virtual void OnLink()
    {
    }

    public virtual void ChildAwake()
    {
    }

    public virtual void ChildStart()
    {
    }

    public virtual void ChildUpdate()
    {
    }

    public virtual void ActivateGameObject()
    {
        gameObject.SetActive(true);
    }

    public virtual void DeactivateGameObject()
    {
        gameObject.SetActive(false);
    }
}
