// Stand-in for Unity's editor game view: its size is the screen size.
using UnityEngine;

namespace UnityEditor
{
	internal class GameView
	{
		static Vector2 GetSizeOfMainGameView() => new Vector2(Screen.width, Screen.height);
	}
}
