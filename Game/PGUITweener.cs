/// <summary> The project's tweener base: NGUI's UITweener under the project's name. </summary>
public abstract class PGUITweener : UITweener
{
}
