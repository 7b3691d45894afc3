/// <summary>
/// One flag per spawn button; a button spawns only while its flag is on.
/// </summary>
public class saveScore {
	public static bool[] Onflug = new bool[]{true,true,true,true,true,true,true,true,true,true};
}
