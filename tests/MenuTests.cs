/*
 * Drives the menu scene through the test host: each test builds the menu, optionally seeding the
 * saved ranking list first, switches screens by name and clicks stage panels, then checks the
 * active screens, label texts, the game singleton and the LobiServer boards. Prefs survive
 * Host.Reset, so some tests restart the host mid-test to see what a second program start reads
 * back. Static values a test changes, such as UserData fields, are set back before it returns so
 * later tests start from the same values.
 */
using System.Collections.Generic;
using Kayac.Lobi.SDK;
using UnityEngine;
using Xunit;

public class MenuTests : Scene
{
	/// <summary>
	/// Looks the screen up by name in ScreenChanger.index and switches to that entry.
	/// </summary>
	static void Open(string screen) => ScreenChanger.Change(ScreenChanger.index[screen]);

	static MenuScene Menu(params StageRecord[] records)
	{
		// With no records the list the program saves on its own start is left alone; passed
		// records are in stage order, index 0 being the first panel.
		if (records.Length > 0) Ranking.SaveListValueWithKey("ranking", new List<StageRecord>(records));
		var m = MenuScene.Build();
		// One host frame runs before the scene is handed back, so tests read it after its first
		// update.
		Host.Step();
		return m;
	}

	/// <summary>
	/// Stage panels are the grid's children, in stage order.
	/// </summary>
	static Transform Panel(MenuScene m, int i) => m.grid.transform.GetChild(i);

	[Fact]
	public void FirstStartShowsTipsOnceThenTheStageSelect()
	{
		var m = Menu();
		Open("Select");
		// On a first start, opening Select shows the tips instead, with only the first-start
		// button.
		Assert.Equal((true, false), (m.tips.activeSelf, m.select.activeSelf));
		Assert.Equal((true, false), (m.tips.transform.Find("FirstButton").gameObject.activeSelf, m.tips.transform.Find("BackButton").gameObject.activeSelf));
		// The restart keeps prefs, and the tips are now marked as seen with 1.
		Host.Reset();
		Assert.Equal(1, PlayerPrefs.GetInt("Tips"));
		m = Menu();
		Open("Select");
		Assert.True(m.select.activeSelf);
		// Opened by hand after that, the tips offer the back button instead.
		Open("Tips");
		Assert.True(m.tips.transform.Find("BackButton").gameObject.activeSelf);
	}

	[Fact]
	public void ClickingAStagePanelBuildsItsCornBaseAndStartsPlay()
	{
		var m = Menu();
		game.g.FirstOn();
		Open("Select");
		// A stage with no time shows the dashed time and three empty stars.
		Assert.Equal(("ステージ１", "つぶレベル1", "--:--:--", "☆☆☆"), (MenuScene.Text(Panel(m, 0).gameObject, "score"), MenuScene.Text(Panel(m, 0).gameObject, "no"), MenuScene.Text(Panel(m, 0).gameObject, "time"), MenuScene.Text(Panel(m, 0).gameObject, "star")));
		Panel(m, 0).GetComponent<UIButtonMessage>().OnClick();
		var g = game.g;
		Assert.Equal((true, false, true), (m.play.activeSelf, m.select.activeSelf, game.onPlay));
		// Stage 0 builds a base named after its index, with six corns and a 60 second limit.
		Assert.Equal(("0", 6, 60f), (g.cornBaseObj.name, g.cornBaseObj.transform.childCount, g.endTimeValue));
		Assert.Equal(new[] { "☆20秒", "☆30秒", "☆45秒" }, new[] { g.uiMarkTime.text, g.uiMarkTime2.text, g.uiMarkTime3.text });
		Assert.Equal(new Vector3(0, 0, 2), g.cornBaseObj.transform.GetChild(0).localPosition);
		// A second click rebuilds, and after a frame only one base exists, so the earlier one does
		// not stay beside the new one.
		Panel(m, 0).GetComponent<UIButtonMessage>().OnClick();
		Host.Step();
		Assert.Single(Object.FindObjectsOfType(typeof(setCorn_vertex)));
	}

	[Fact]
	public void StageSelectLocksUnopenedStagesShowsStarsTimesAndScrollsToTheStage()
	{
		// Stage 0 has a best of 75.25 s with the first and third stars; stage 1 has a default
		// record.
		var m = Menu(new StageRecord { score = 75.25f, star0 = true, star2 = true }, new StageRecord());
		game.g.FirstOn();
		// Only two records exist, and with these stageNo and stageOpen values panel 2 is drawn
		// locked.
		game.g.stageNo = 4;
		game.g.stageOpen = 1;
		Open("Select");
		// 75.25 s prints as 01:15:25 (minutes, seconds, hundredths); stars read star0, star1,
		// star2 in order.
		Assert.Equal(("タイム01:15:25", "★☆★"), (MenuScene.Text(Panel(m, 0).gameObject, "time"), MenuScene.Text(Panel(m, 0).gameObject, "star")));
		Assert.Equal(("つぶレベル2", "--:--:--"), (MenuScene.Text(Panel(m, 1).gameObject, "no"), MenuScene.Text(Panel(m, 1).gameObject, "time")));
		// A locked panel shows its cover texture, and its click and press-scale components are
		// off.
		Assert.Equal((true, false, false), (Panel(m, 2).Find("Texture").gameObject.activeSelf, Panel(m, 2).GetComponent<UIButtonMessage>().enabled, Panel(m, 2).GetComponent<UIButtonScale>().enabled));
		Assert.Equal((-200f, 200f), (m.grid.transform.parent.localPosition.x, m.grid.transform.parent.GetComponent<UIPanel>().clipRange.x));
		// Opening Select shows the stage-added notice and sets stageOpen to -1.
		Assert.Equal((true, -1), (m.stageAdd.activeSelf, game.g.stageOpen));
		Panel(m, 2).GetComponent<UIButtonMessage>().OnClick();
		// Clicking a locked panel does not start play.
		Assert.False(m.play.activeSelf);
		Panel(m, 0).GetComponent<UIButtonMessage>().OnClick();
		// star0 is set, so the first mark shows a filled star.
		Assert.Equal("★20秒", game.g.uiMarkTime.text);
		Open("Select");
		Panel(m, 1).GetComponent<UIButtonMessage>().OnClick();
		// Stage 1 has its own layout: eight corns and a 25 second first mark.
		Assert.Equal(("1", 8, "☆25秒"), (game.g.cornBaseObj.name, game.g.cornBaseObj.transform.childCount, game.g.uiMarkTime.text));
	}

	[Fact]
	public void StartFromAnAdKeepsTheCornBaseItPlaced()
	{
		var m = Menu(new StageRecord(), new StageRecord());
		game.g.FirstOn();
		Open("Select");
		// Next2 takes a label inside panel 1 and starts that panel's stage.
		m.select.SendMessage("Next2", Panel(m, 1).Find("score").gameObject);
		Assert.True(m.play.activeSelf);
		// The ad start marks the base AdsMode and leaves it with no corns.
		Assert.Equal(("1", true, 0), (game.g.cornBaseObj.name, game.g.cornBaseObj.GetComponent<setCorn_vertex>().AdsMode, game.g.cornBaseObj.transform.childCount));
	}

	[Fact]
	public void RankingListsEachStageWithTheBoardsTopAndOwnRank()
	{
		// Board times are thousandths of a second: 38250 shows as 00:38:25.
		LobiServer.Seed("stage1", "TOP", 38250);
		LobiServer.Seed("stage2", "TOP", 50000);
		var m = Menu(new StageRecord { score = 42.5f }, new StageRecord());
		// rankingPos 1 picks the second row to highlight and sets the list's scroll.
		UserData.rankingPos = 1;
		Open("Ranking");
		Host.Run(30);
		string T(int i, string label) => MenuScene.Text(m.rankingGrid.transform.GetChild(i).gameObject, label);
		// Against a 38.25 s top, the local 42.5 s is ranked second.
		Assert.Equal(new[] { "ステージ1", "00:42:50", "00:38:25", "2位" }, new[] { T(0, "no"), T(0, "score"), T(0, "topscore"), T(0, "order") });
		// Stage 2 has no local time, so its own rank is blank.
		Assert.Equal(new[] { "--:--:--", "00:50:00", "" }, new[] { T(1, "score"), T(1, "topscore"), T(1, "order") });
		Assert.True(m.rankingGrid.transform.GetChild(1).Find("Back").GetComponent<TweenColor>().enabled);
		Assert.Equal((120f, true), (m.rankingGrid.transform.parent.localPosition.y, m.rankingButton.activeSelf));
		Assert.Contains("LobiCheckOk", Host.log);
		Open("Select");
		Host.Step();
		// Leaving the ranking screen clears the rows and scrolls the list back to 0.
		Assert.Equal((0, 0f), (m.rankingGrid.transform.childCount, m.rankingGrid.transform.parent.localPosition.y));
		UserData.rankingPos = 0;
	}

	/// <summary>
	/// Saves one local best and builds a game master and a Lobi service; the board read for stage
	/// index i is RankingID followed by i + 1, as board1 shows for index 0.
	/// </summary>
	Lobi Service(string rankingId, float localScore)
	{
		Ranking.SaveListValueWithKey("ranking", new List<StageRecord> { new StageRecord { score = localScore } });
		Make("GameMaster", g => g.AddComponent<game>());
		return Make("Lobi", g => { var l = g.AddComponent<Lobi>(); l.uil = g.AddComponent<UILabel>(); l.RankingID = rankingId; }).GetComponent<Lobi>();
	}

	/// <summary>
	/// A board holding a slower 50000 gets the local 42.5 s sent as 42500 and is fetched a second
	/// time; a faster 40000 is kept after one fetch.
	/// </summary>
	[Theory]
	[InlineData(50000, 42500, 2)]
	[InlineData(40000, 40000, 1)]
	public void FetchResendsTheLocalBestOnlyWhenTheBoardLacksIt(long server, long expected, int fetches)
	{
		var lobi = Service("board", 42.5f);
		LobiServer.names[LobiServer.Self] = "CORN";
		LobiServer.boards["board1"] = new Dictionary<string, long> { [LobiServer.Self] = server };
		lobi.GetRankingData(0);
		Host.Run(10);
		// access is back to false once the exchange ends; GetAccess counts fetches.
		Assert.Equal((false, true, fetches), (lobi.access, lobi.getRank, lobi.GetAccess));
		Assert.Equal((expected.ToString(), "1"), (lobi.rankingLobiData[0], lobi.rankingOrderData[0]));
		Assert.Equal(expected, LobiServer.boards["board1"][LobiServer.Self]);
	}

	[Fact]
	public void LoginSignsUpOrRenamesAndFailsWithoutNetwork()
	{
		var lobi = Service("stage", 9999);
		var over = Make("Over");
		Make("Screens", g => g.AddComponent<ScreenChanger>().screens = new[] { Make("Main"), over });
		ScreenChanger.OverRide(1);
		Host.reachability = NetworkReachability.NotReachable;
		lobi.LobiLogin();
		Host.Run(3);
		// Without network, login stays false, the label reports it, and the Over screen is not
		// showing.
		Assert.Equal((false, false, "ネットワークに繋がっていない"), (lobi.login, over.activeSelf, lobi.uil.text));
		Host.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		lobi.LobiLogin();
		Host.Run(3);
		// With network the first login registers the name CORN.
		Assert.Equal((true, "CORN"), (lobi.login, LobiServer.names[LobiServer.Self]));
		// A changed local name makes the next login rename the server user.
		UserData.userName = "CORN2";
		lobi.LobiLogin();
		Host.Run(3);
		Assert.Equal((true, "CORN2", "ユーザ名変更完了"), (lobi.login, LobiServer.names[LobiServer.Self], lobi.uil.text));
		UserData.userName = "CORN";
	}

	[Fact]
	public void SampleAnswerFillsTheStagesTopAndRank()
	{
		var lobi = Service("stage", 9999);
		// Test(0) fills stage 0 with a fixed answer and leaves access false.
		lobi.Test(0);
		Assert.Equal(("12345", "2", false), (lobi.rankingLobiData[0], lobi.rankingOrderData[0], lobi.access));
	}

	[Fact]
	public void ShareButtonShowsOnlyAfterAPlayWithoutMiss()
	{
		Make("GameMaster", g => g.AddComponent<game>());
		var btn = Make("Btn");
		game.g.miss = true;
		var share = Make("Share", g => g.AddComponent<ShareButton>().btn = btn);
		Assert.False(btn.activeSelf);
		// Reactivating runs the check again, now with miss cleared.
		share.SetActive(false);
		game.g.miss = false;
		share.SetActive(true);
		Assert.True(btn.activeSelf);
	}

	[Fact]
	public void RankingListSurvivesARestartAndAMissingKeyIsEmpty()
	{
		// A key never saved loads as an empty list.
		Assert.Empty(Ranking.LoadListValueWithKey<StageRecord>("none"));
		Ranking.SaveListValueWithKey("r", new List<StageRecord> { new StageRecord { score = 12.5f, star1 = true } });
		Host.Reset();
		var list = Ranking.LoadListValueWithKey<StageRecord>("r");
		Assert.Equal((12.5f, true), (list[0].score, list[0].star1));
		Ranking.DeletePref("r");
		Assert.False(PlayerPrefs.HasKey("r"));
	}

	[Fact]
	public void GameTimeStringAndFirstStartRecord()
	{
		Make("GameMaster", g => g.AddComponent<game>());
		Assert.Equal(("01:15:25", "00:00:00"), (game.g.TimeString(75.25f), game.g.TimeString(0)));
		// A first start saves one record, with a score of 9999.
		Assert.Single(game.g.ranking);
		Assert.Equal(9999f, Ranking.LoadListValueWithKey<StageRecord>("ranking")[0].score);
		// LevelUp arrives as a message and raises level from 0 to 1.
		game.gameMaster.SendMessage("LevelUp");
		Assert.Equal(1, game.g.level);
	}

	[Fact]
	public void SoundSetsFirstVolumesAndSlidersChangeThem()
	{
		var m = Menu();
		// A first start sets the First flag and a 0.7 music volume, which the slider shows.
		Assert.Equal((1, 0.7f, 0.7f), (PlayerPrefs.GetInt("First"), Snd.BGMaudio.volume, m.bgmSlider.GetComponent<UISlider>().sliderValue));
		// A drag both applies the volume and saves it.
		m.bgmSlider.GetComponent<UISlider>().Drag(0.4f);
		Assert.Equal((0.4f, 0.4f), (Snd.BGMaudio.volume, PlayerPrefs.GetFloat("BGM_VOLUME")));
		m.seSlider.GetComponent<UISlider>().Drag(0.5f);
		// Moving the effect slider plays the jump sound as a preview.
		Assert.Equal(("jump", true), (Snd.SEaudio.clip.name, Snd.SEaudio.isPlaying));
		Assert.True(Snd.PlaySE(Snd.se["QUAKE"]));
		m.seSlider.GetComponent<UISlider>().Drag(0);
		// At effect volume 0, PlaySE plays nothing and returns false.
		Assert.False(Snd.PlaySE(Snd.se["QUAKE"]));
		Host.Reset();
		m = Menu();
		// After a restart the saved volumes return, including the effect volume of 0.
		Assert.Equal((0.4f, 0.4f, 0f), (Snd.BGMaudio.volume, m.bgmSlider.GetComponent<UISlider>().sliderValue, m.seSlider.GetComponent<UISlider>().sliderValue));
	}

	[Fact]
	public void AnotherBgmWaitsForTheFadeOutThenPlaysAtTheKeptVolume()
	{
		Menu();
		Snd.PlayBGM(Snd.bgm["TITLE"]);
		// Asking for the clip already playing neither restarts nor fades it.
		Snd.PlayBGM(Snd.bgm["TITLE"]);
		Host.Step(0.1f);
		Assert.Equal(("title", 0.7f), (Snd.BGMaudio.clip.name, Snd.BGMaudio.volume));
		Snd.PlayBGM(Snd.bgm["GAME"]);
		// Four 0.1 s frames after asking for another clip the title still plays, faded from 0.7 to
		// 0.34.
		Host.Run(4, 0.1f);
		Assert.Equal(("title", 0.34f), (Snd.BGMaudio.clip.name, Snd.BGMaudio.volume), new Approx());
		Host.Run(5, 0.1f);
		// The new clip starts only after the fade, back at the volume the fade began from.
		Assert.Equal(("game", 0.7f, true), (Snd.BGMaudio.clip.name, Snd.BGMaudio.volume, Snd.BGMaudio.isPlaying));
	}

	/// <summary>
	/// Compares names exactly and volumes to within 0.0001; GetHashCode returns one value so
	/// hashing never splits pairs the tolerance calls equal.
	/// </summary>
	class Approx : IEqualityComparer<(string, float)>
	{
		public bool Equals((string, float) a, (string, float) b) => a.Item1 == b.Item1 && System.Math.Abs(a.Item2 - b.Item2) < 1e-4;
		public int GetHashCode((string, float) a) => 0;
	}

	[Fact]
	public void TestScenePlaysTheGameBgmAndTheQuakeSound()
	{
		Menu();
		Make("Test", g => g.AddComponent<test>());
		Host.Step();
		// The test component plays the game music and fires the quake sound as a one-shot.
		Assert.Equal(("game", "quake"), (Snd.BGMaudio.clip.name, Snd.SEaudio.lastOneShot.name));
	}
}
