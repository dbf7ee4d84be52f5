/*
 * Boots the game and checks the persistent control object: its components, the default game, and
 * that the loader object is gone. The object must survive a front-end level load. After
 * Engine.Quit a database file must exist in this test's data directory.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : Stage
{
	[Fact]
	public void StartLeavesPersistantControlAliveWithTheDatabaseOpen()
	{
		Boot();
		Assert.Empty(Engine.s_Errors);
		GameObject perCont = GameObject.FindGameObjectWithTag("PersistantControl");
		Assert.NotNull(perCont.GetComponent<PERSISTANTCONTROL>());
		Assert.NotNull(perCont.GetComponent<AUDIOPLAYER>());
		Assert.Null(GameObject.Find("PERCONTLOADER"));
		Assert.Equal(GAMETYPE.GAME_CLOWNINGAROUND, PERSISTANTCONTROL.GetGame());
		Application.LoadLevel("s_NewFrontend_mobile");
		Frames(2);
		// Same instance after the level load, not a second copy.
		Assert.Same(perCont, GameObject.FindGameObjectWithTag("PersistantControl"));
		Assert.Single(GameObject.FindGameObjectsWithTag("LevelDetails"));
		Engine.Quit();
		Assert.True(File.Exists(Path.Combine(m_DataPath, "CircusChallenge.gld")));
		Assert.Empty(Engine.s_Errors);
	}
}
