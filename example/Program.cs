// The start: does the engine's part for one level. It loads the level, taps Play when it shows,
// plays for the given seconds (default 40, past the first commercial break) and prints what the
// game logs, with what it sees happen.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 40;
void Say(string what) => Console.WriteLine($"[{Time.time,5:F2}s game time] {what}");

Level.Install();
Level level = Level.Load(3);
Say("Scene " + SceneManager.GetActiveScene().name + " loaded");
while (!level.Manager.PlayButton.activeSelf) Engine.Step();
Say("PlayButton shows, time scale " + Time.timeScale + "; tapping Play");
level.Manager.PlayButton.SetActive(false);
level.Manager.StartGame();

int cars = 0, officers = 0, breakFrames = 0;
for (int frame = 0; frame < seconds / Engine.FrameTime; frame++)
{
    Engine.Step();
    if (level.Police.PoliceCarAIs.Count > cars) Say("Police car spawned at " + level.Police.PoliceCarAIs[^1].transform.position);
    if (level.Police.PoliceManAIs.Count > officers) Say("A police car stopped and an officer gets out");
    cars = level.Police.PoliceCarAIs.Count;
    officers = level.Police.PoliceManAIs.Count;
    if (level.Manager.TimerParent.activeSelf && frame % 50 == 0)
        Say($"Break countdown {level.Manager.TimerTxt.text} (fill {level.Manager.TimerImg.fillAmount:F2})");
    if (level.Manager.Rate.activeSelf) { Say("Rating prompt shows; tapping Later"); level.Manager.OnLater(); }
    if (level.Manager.CAdd.activeSelf)
    {
        if (breakFrames++ == 0) Say("Commercial break " + PlayerPrefs.GetInt("Break") + " shows, time scale " + Time.timeScale);
        // The break holds time still; after a second of frames the player closes it.
        if (breakFrames == 50)
        {
            Say("Tapping close");
            level.Manager.closeCAdds();
            breakFrames = 0;
        }
    }
}
Say("Done: robot at " + level.Robot.transform.position + ", " + level.Police.PoliceManAIs.Count + " officers on foot");
