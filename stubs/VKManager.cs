// Stand-in for the VK social network's SDK (a sign-in and social service that is not rebuilt here):
// it prints the post it would make.
using UnityEngine;

public static class VKManager
{
	public static void PostToWall(string text, string photo)
	{
		Engine.Print("VK post: " + text + " [photo " + photo + "]");
	}
}
