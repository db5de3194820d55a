/*
 * Drives the police and enemy-robot AI through a loaded level, and checks each stage by stepping
 * the engine and asserting on state. Both fixture classes mark the level's bullet prefab with
 * Spawned and zero its static count before Play, so any shot fired afterwards shows up as a rise
 * in that count. PoliceTests reaches its cars and officers by stepping until the police manager's
 * lists fill, and EnemyRobotTests steps until a RobotAI exists and keeps the first one found. The
 * times passed to Engine.Run are picked to land just before or just after each timed change that
 * is asserted.
 */
using UnityEngine;
using Xunit;

/// <summary>Counts the copies made of a prefab that carries it.</summary>
public class Spawned : MonoBehaviour
{
    /// <summary>
    /// The count is static, so it is shared across copies and tests; each fixture resets it, and
    /// parallel test runs are disabled for the assembly, so one test's shots don't add to another's
    /// count.
    /// </summary>
    public static int count;
    void Awake() => count++;
}

public class PoliceTests : LevelTest
{
    public PoliceTests()
    {
        Spawned.count = 0;
        // The marker goes on the prefab before Play, so copies instantiated from it later carry it
        // too and run Awake.
        Level.Add<Spawned>(level.Bullet);
        Play();
    }

    PoliceManAI RunToOfficer()
    {
        // StepUntil gives up after 2000 frames and then fails, so this also asserts that an
        // officer appears at all.
        StepUntil(() => level.Police.PoliceManAIs.Count > 0);
        return level.Police.PoliceManAIs[0];
    }

    PoliceCar RunToCar()
    {
        StepUntil(() => level.Police.PoliceCarAIs.Count > 0);
        return level.Police.PoliceCarAIs[0];
    }

    [Fact]
    public void CarArrivesLetsOutOfficerWhoChasesAndShootsThenDies()
    {
        PoliceCar car = RunToCar();
        // The car is expected to arrive exactly at (0, 0, 40), stop 6 units from the robot (to
        // three decimals) with its door open, and leave the manager's list one frame after its
        // disabled officer appears at the car's SpawnPoint.
        Assert.Equal(new Vector3(0, 0, 40), car.transform.position);
        PoliceManAI officer = RunToOfficer();
        Assert.True(car.CarAnim.GetBool("Open"));
        Assert.Equal(6, Vector3.Distance(car.transform.position, level.Robot.transform.position), 3);
        Assert.Equal(car.SpawnPoint.position, officer.transform.position);
        Assert.False(officer.enabled);
        Engine.Step();
        Assert.DoesNotContain(car, level.Police.PoliceCarAIs);

        // The door's Close flag flips between 0.5 s and 0.7 s after the officer appears, and the
        // officer and its nav agent come on between 0.7 s and 1.1 s, by which time the kick-start
        // component is gone.
        Engine.Run(0.5f);
        Assert.False(car.CarAnim.GetBool("Close"));
        Engine.Run(0.2f);
        Assert.True(car.CarAnim.GetBool("Close"));
        Assert.False(officer.navAgent.enabled);
        Engine.Run(0.4f);
        Assert.True(officer.enabled && officer.navAgent.enabled);
        Assert.True(officer.GetComponent<CapsuleCollider>().enabled);
        Assert.Null(officer.GetComponent<PoliceManKickStart>());

        Vector3 start = officer.transform.position;
        // One second later the officer must have fired, moved closer to the robot than where it
        // started and turned toward it; precision 0 compares the yaw rounded to whole degrees.
        Engine.Run(1);
        Assert.True(officer.shoot);
        Assert.True(Spawned.count > 0);
        Assert.True(Vector3.Distance(officer.transform.position, level.Robot.transform.position) < Vector3.Distance(start, level.Robot.transform.position));
        Vector3 toRobot = level.Robot.transform.position - officer.transform.position;
        Assert.Equal(Quaternion.LookRotation(toRobot).eulerAngles.y, officer.transform.eulerAngles.y, 0);

        // The robot is moved after Die, so keeping the old yaw proves a dead officer stops
        // turning, not just that the target stayed put.
        officer.Die();
        Quaternion facing = officer.transform.rotation;
        level.Robot.transform.position = new Vector3(20, 0, 0);
        Engine.Step();
        Assert.False(officer.shoot);
        Assert.Equal(facing.eulerAngles.y, officer.transform.eulerAngles.y, 3);
        Assert.True(officer.ThisAnim.GetBool("dead"));
        // By 3.1 s the body is dynamic and the officer has left the list; 3 s more and the object
        // is destroyed, which its bool conversion reads as false.
        Engine.Run(3.1f);
        Assert.False(officer.GetComponent<Rigidbody>().isKinematic);
        Assert.DoesNotContain(officer, level.Police.PoliceManAIs);
        Engine.Run(3);
        Assert.False(officer);
    }

    [Fact]
    public void MultiModeStopsAtSpawnCountAndResumesWhenAnOfficerDies()
    {
        // After 15 s the manager has made two officers and holds, with no car on its way; one
        // death, plus the 3.1 s death delay and SpawnDelay, yields exactly one new car.
        Engine.Run(15);
        Assert.Equal(2, level.Police.count);
        Assert.Equal(2, level.Police.PoliceManAIs.Count);
        Assert.Empty(level.Police.PoliceCarAIs);
        level.Police.PoliceManAIs[0].Die();
        Engine.Run(3.1f + level.Police.SpawnDelay);
        Assert.Single(level.Police.PoliceCarAIs);
    }

    [Fact]
    public void SingleModeWaitsForTheLastCarToGo()
    {
        // With SpawnSingle the first car's officer stays the only one through 15 s, and only
        // deactivating that car's object lets a new car come within SpawnDelay plus 0.1 s.
        level.Police.SpawnSingle = true;
        GameObject car = RunToCar().gameObject;
        Engine.Run(15);
        Assert.Single(level.Police.PoliceManAIs);
        Assert.Empty(level.Police.PoliceCarAIs);
        car.SetActive(false);
        Engine.Run(level.Police.SpawnDelay + 0.1f);
        Assert.Single(level.Police.PoliceCarAIs);
    }

    [Fact]
    public void SpawnPointsOutsideTheRangeSpawnNothing()
    {
        // A minimum spawn distance of 45 is expected to rule out every spawn point of this level,
        // so in 5 s no car appears and count stays 0.
        level.Police.MinDist = 45;
        Engine.Run(5);
        Assert.Empty(level.Police.PoliceCarAIs);
        Assert.Equal(0, level.Police.count);
    }

    [Fact]
    public void OfficerStopsShootingAtInactiveDeadOrUnknownTargetsAndSwitches()
    {
        // Shooting follows the target's state frame by frame: the dead flag or an inactive object
        // stops it within one step and clearing the flag resumes it. Switching the manager to the
        // vehicle retargets the officer on the next frame, and it is not yet shooting on that
        // frame.
        PoliceManAI officer = RunToOfficer();
        Engine.Run(2);
        Assert.True(officer.shoot);
        level.Robot.GetComponent<MyThirdPersonCharacter>().dead = true;
        Engine.Step();
        Assert.False(officer.shoot);
        level.Robot.GetComponent<MyThirdPersonCharacter>().dead = false;
        Engine.Step();
        Assert.True(officer.shoot);
        level.Robot.SetActive(false);
        Engine.Step();
        Assert.False(officer.shoot);

        level.Vehicle.SetActive(true);
        level.Police.SwitchTarget(level.Vehicle);
        Engine.Step();
        Assert.Same(level.Vehicle.transform, officer.Target);
        Assert.False(officer.shoot);
    }
}

public class EnemyRobotTests : LevelTest
{
    RobotAI enemy;

    public EnemyRobotTests()
    {
        Spawned.count = 0;
        Level.Add<Spawned>(level.Bullet);
        Play();
        // Enemies appear only after Play, so the fixture waits for the first RobotAI and keeps it.
        StepUntil(() => Object.FindObjectOfType<RobotAI>() != null);
        enemy = Object.FindObjectOfType<RobotAI>();
    }

    [Fact]
    public void CarDrivesUpTurnsIntoRobotThatAimsAndShootsThenDies()
    {
        // The enemy car starts at (-30, 0, 10); by 2.5 s it is in the robot state with the "to
        // robot" flag set, and by 3.7 s the car model is off and the humanoid is on, targeting the
        // player robot with its first weapon out.
        Assert.Equal(new Vector3(-30, 0, 10), enemy.transform.position);
        Engine.Run(2.5f);
        Assert.Equal(RobotAI.TransformStates.robot, enemy.TransformState);
        Assert.True(enemy.TransformableBotAnim.GetBool("to robot"));
        Engine.Run(1.2f);
        HumanoidAI humanoid = enemy.HumanoidAI.GetComponent<HumanoidAI>();
        Assert.False(enemy.TransformableBot.activeSelf);
        Assert.True(enemy.HumanoidAI.activeSelf);
        Assert.Same(level.Robot.transform, humanoid.Target);
        Assert.True(humanoid.WeaponLists[0].activeSelf);
        Assert.True(humanoid.shoot);
        Assert.True(Spawned.count > 0);
        // The left-hand IK goal has full weight on the first left IK point, and the gun's forward
        // axis points at the robot plus TargetOffset within 0.01 of that unit direction.
        Assert.Equal(1, enemy.HumanoidAIAnim.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        Assert.Equal(humanoid.LeftIks[0].position, enemy.HumanoidAIAnim.GetIKPosition(AvatarIKGoal.LeftHand));
        Transform gun = humanoid.GunsLists[0].transform;
        Vector3 aim = level.Robot.transform.position + humanoid.TargetOffset - gun.position;
        Assert.True(Vector3.Distance(aim.normalized, gun.forward) < 0.01f);

        // Calling LaunchWeapon(0) directly spawns two bullets at once, on top of whatever the AI
        // fired in the preceding second.
        int shots = Spawned.count;
        Engine.Run(1);
        humanoid.LaunchWeapon(0);
        Assert.Equal(shots + 2, Spawned.count);

        level.Vehicle.SetActive(true);
        // SwitchTarget updates the enemy and its humanoid at once, with no frame step between.
        level.Enemies.SwitchTarget(level.Vehicle);
        Assert.Same(level.Vehicle.transform, enemy.Target);
        Assert.Same(level.Vehicle.transform, humanoid.Target);

        // The target goes back to the robot before Die. The body stays kinematic through 9.9 s,
        // turns dynamic by 10.1 s, and is destroyed within 3 s more.
        level.Enemies.SwitchTarget(level.Robot);
        enemy.Die();
        Engine.Step();
        Assert.False(humanoid.shoot);
        Assert.True(enemy.HumanoidAIAnim.GetBool("dead"));
        Engine.Run(9.9f);
        Assert.True(enemy.GetComponent<Rigidbody>().isKinematic);
        Engine.Run(0.2f);
        Assert.False(enemy.GetComponent<Rigidbody>().isKinematic);
        Engine.Run(3);
        Assert.False(enemy);
    }

    [Fact]
    public void CarDiesThroughDamageManagerWithItsEffect()
    {
        // The death-effect prefab is marked as well, so its copy adds exactly one; Die here acts
        // while the enemy is still a car and destroys it on the next frame.
        Level.Add<Spawned>(enemy.CarDeadEffect);
        int before = Spawned.count;
        enemy.Die();
        Engine.Step();
        Assert.Equal(before + 1, Spawned.count);
        Assert.False(enemy);
    }
}
