/// <summary> The actions of the mines screen: it has none of its own. </summary>
public class MineActions : PlayerActions
{
}
