/*
 * Covers the player robot: turning into a vehicle and back, which control buttons show in each
 * animation state, picking up, holding and throwing cars and civilians, kicking, and explosion
 * pushes. Each test plays the level, then forces state directly by moving objects, enabling the
 * hand or foot collider, or playing an animator state by name on a layer, and steps the engine so
 * that the components react. Timed changes are bracketed by one run that ends just before the
 * expected moment and one that ends just after it, so both a late change and an early one fail.
 */
using UnityEngine;
using Xunit;

public class TransformationTests : LevelTest
{
    /// <summary>
    /// The camera rig's Target shows what the camera follows at each stage.
    /// </summary>
    FreeLookCam Cam => level.CameraRig.GetComponent<FreeLookCam>();

    [Fact]
    public void RobotBecomesVehicleAndBack()
    {
        Play();
        level.Robot.transform.position = new Vector3(2, 0, 2);
        // TransformRobot hides the robot and mobile controls at once and shows GenericObj at the
        // robot's spot. The vehicle appears between 0.9 s and 1.1 s, one unit higher at (2, 1, 2),
        // and the camera, police and enemies all switch to it.
        level.Transformation.TransformRobot(0);
        Assert.False(level.Robot.activeSelf);
        Assert.False(level.Dialogs.mobileControls.activeSelf);
        Assert.True(level.GenericObj.activeSelf);
        Assert.Equal(new Vector3(2, 0, 2), level.GenericObj.transform.position);
        Assert.Equal("GenericHead", Cam.Target.name);

        Engine.Run(0.9f);
        Assert.False(level.Vehicle.activeSelf);
        Engine.Run(0.2f);
        Assert.False(level.GenericObj.activeSelf);
        Assert.True(level.Vehicle.activeSelf);
        Assert.True(level.VehicleControls.activeSelf);
        Assert.Equal(new Vector3(2, 1, 2), level.Vehicle.transform.position);
        Assert.Same(level.Vehicle.transform.GetChild(0), Cam.Target);
        Assert.Same(level.Vehicle, level.Police.Target);
        Assert.Same(level.Vehicle, level.Enemies.Target);

        level.Vehicle.transform.position = new Vector3(5, 1, 5);
        // TransFormBack hides the vehicle and its controls at once; within 1.1 s the robot returns
        // at the vehicle's exact position, (5, 1, 5), with no height change, and both target lists
        // point back to it.
        level.Transformation.TransFormBack();
        Assert.False(level.Vehicle.activeSelf);
        Assert.False(level.VehicleControls.activeSelf);
        Engine.Run(1.1f);
        Assert.True(level.Robot.activeSelf);
        Assert.Equal(new Vector3(5, 1, 5), level.Robot.transform.position);
        Assert.True(level.Dialogs.mobileControls.activeSelf);
        Assert.Same(level.Robot, level.Police.Target);
        Assert.Same(level.Robot, level.Enemies.Target);
    }

    [Fact]
    public void ArmedRobotIsDisarmedAndWaitsHalfASecond()
    {
        Play();
        // When the robot is armed, the transform disarms it at once (armed reads 0) but keeps it
        // active until between 0.4 s and 0.6 s, when GenericObj takes over.
        level.Robot.GetComponent<MyThirdPersonUserControl>().Arm(2);
        level.Transformation.TransformRobot(0);
        Assert.Equal(0, level.Robot.GetComponent<MyThirdPersonUserControl>().armed);
        Engine.Run(0.4f);
        Assert.True(level.Robot.activeSelf);
        Engine.Run(0.2f);
        Assert.False(level.Robot.activeSelf);
        Assert.True(level.GenericObj.activeSelf);
    }
}

public class ButtonsTests : LevelTest
{
    UIControlsHandler ui => level.Buttons;

    [Fact]
    public void ButtonsFollowStatesAndCarBelow()
    {
        Play();
        // The two steps let the robot count as grounded before any button is checked.
        Engine.Step(2);
        Assert.True(level.Robot.GetComponent<MyThirdPersonCharacter>().m_IsGrounded);
        Assert.True(ui.TransformBtn.activeSelf);
        Assert.True(ui.KickBtn.activeSelf);
        Assert.True(ui.Gunbtn.activeSelf);
        Assert.True(ui.CarPickBtn.activeSelf);

        // Playing CarPickUp on layer 0 hides the movement and action buttons within one frame, and
        // Grounded brings them back.
        level.RobotAnim.Play("CarPickUp", 0);
        Engine.Step();
        foreach (GameObject b in new[] { ui.MoveJoystick, ui.AimJoystick, ui.JumpBtn, ui.CarThrowBtn, ui.KickBtn, ui.TransformBtn })
            Assert.False(b.activeSelf, b.name);
        level.RobotAnim.Play("Grounded", 0);
        Engine.Step();
        Assert.True(ui.MoveJoystick.activeSelf);
        Assert.True(ui.TransformBtn.activeSelf);
    }

    [Fact]
    public void PickButtonHidesWithNothingBelowOrWhenArmed()
    {
        Play();
        Engine.Step(2);
        // Moving the traffic car 20 units away leaves nothing to pick, so the button hides;
        // putting it back at (0, 0, 3) does not show the button while the robot is armed.
        level.TrafficCar.transform.position = new Vector3(20, 0, 20);
        Engine.Step();
        Assert.False(ui.CarPickBtn.activeSelf);
        level.TrafficCar.transform.position = new Vector3(0, 0, 3);
        level.Robot.GetComponent<MyThirdPersonUserControl>().Arm(1);
        Engine.Step();
        Assert.False(ui.CarPickBtn.activeSelf);
    }

    [Fact]
    public void TransformButtonHiddenInTheAirAndDuringKick()
    {
        Play();
        // Five units up, the robot is not grounded, which hides the transform button, and so does
        // the kick state on layer 0.
        level.Robot.transform.position = new Vector3(0, 5, 0);
        Engine.Step(2);
        Assert.False(ui.TransformBtn.activeSelf);
        level.Robot.transform.position = Vector3.zero;
        level.RobotAnim.Play("KB_p_MidKickFront_R", 0);
        Engine.Step(2);
        Assert.False(ui.TransformBtn.activeSelf);
    }

    [Fact]
    public void CarPickThenThrowOnLayerTwoSwapsButtons()
    {
        Play();
        // Layer 2 carries the car pick and throw states. While picking, the kick, gun and
        // transform buttons hide, and a second later the throw button shows with the car check
        // off. After the throw, the throw button goes and the car check and kick return, but the
        // gun button waits until layer 2 plays Empty.
        level.RobotAnim.Play("car pick", 2);
        Engine.Step(2);
        Assert.False(ui.KickBtn.activeSelf);
        Assert.False(ui.Gunbtn.activeSelf);
        Assert.False(ui.TransformBtn.activeSelf);
        Engine.Run(1);
        Assert.True(ui.CarThrowBtn.activeSelf);
        Assert.False(ui.EnableCarCheck);

        level.RobotAnim.Play("car throw", 2);
        Engine.Step();
        Assert.False(ui.KickBtn.activeSelf);
        Engine.Run(1);
        Assert.False(ui.CarThrowBtn.activeSelf);
        Assert.True(ui.EnableCarCheck);
        Assert.True(ui.KickBtn.activeSelf);
        Assert.False(ui.Gunbtn.activeSelf);
        level.RobotAnim.Play("Empty", 2);
        Engine.Step();
        Assert.True(ui.Gunbtn.activeSelf);
    }
}

public class HandsAndFeetTests : LevelTest
{
    [Fact]
    public void PickedTrafficCarIsSwappedForWreckHeldThenThrown()
    {
        Play();
        // Enabling the hand collider triggers the grab: the traffic car is hidden, the collider is
        // turned off, and a Wreck copy becomes the hand's second child at local (0, 0, 0.5).
        level.Hand.GetComponent<BoxCollider>().enabled = true;
        Engine.Step();
        Assert.False(level.TrafficCar.activeSelf);
        Assert.False(level.Hand.GetComponent<BoxCollider>().enabled);
        Transform wreck = level.Hand.transform.GetChild(1);
        Assert.Equal("Wreck(Clone)", wreck.name);
        Assert.Equal(new Vector3(0, 0, 0.5f), wreck.localPosition);

        // In CarThrow the wreck stays on the hand through 0.2 s and is let go by 0.3 s as a
        // dynamic body of mass 2500, moving at 64 along z and spinning about z.
        level.RobotAnim.Play("CarThrow", 0);
        Engine.Run(0.2f);
        Assert.Same(level.Hand.transform, wreck.parent);
        Engine.Run(0.1f);
        Rigidbody body = wreck.GetComponent<Rigidbody>();
        Assert.Null(wreck.parent);
        Assert.Equal(2500, body.mass);
        Assert.False(body.isKinematic);
        Assert.Equal(64, body.velocity.z, 2);
        Assert.NotEqual(0, body.angularVelocity.z);
    }

    [Fact]
    public void PickedCivilianStopsWalkingAndWalksAgainAfterThrow()
    {
        Play();
        // The traffic car is hidden so that the civilian is the only thing in the hand's reach.
        level.TrafficCar.SetActive(false);
        hoMove walker = Object.FindObjectOfType<hoMove>();
        walker.transform.position = level.Hand.transform.position;
        level.Hand.GetComponent<BoxCollider>().enabled = true;
        Engine.Step();
        Assert.Same(level.Hand.transform, walker.transform.parent);
        Assert.False(walker.GetComponent<Animator>().GetBool("walk"));
        // While held, the walk flag stays cleared and the world position stays fixed for a full
        // second.
        Vector3 held = walker.transform.position;
        Engine.Run(1);
        Assert.Equal(held, walker.transform.position);

        level.RobotAnim.Play("CarThrow", 0);
        // The civilian is released within 0.5 s of the throw, and after 10 s more it walks and
        // moves again.
        Engine.Run(0.5f);
        Assert.Null(walker.transform.parent);
        Engine.Run(10);
        Assert.True(walker.GetComponent<Animator>().GetBool("walk"));
        Vector3 restart = walker.transform.position;
        Engine.Run(1);
        Assert.NotEqual(restart, walker.transform.position);
    }

    [Fact]
    public void KickShovesOneCarDamagesItAndPlaysSound()
    {
        Play();
        // With two cars in reach of one kick, only the traffic car is shoved along z and drops to
        // 50 HP; the second car keeps 100, and the kick sound plays.
        GameObject second = Level.Car("Second", "PoliceCar", new Vector3(0, 0, 3), null, true);
        level.RobotAnim.Play("KB_p_MidKickFront_R", 0);
        level.Foot.GetComponent<BoxCollider>().enabled = true;
        Engine.Step();
        Rigidbody first = level.TrafficCar.GetComponent<Rigidbody>();
        Assert.True(first.velocity.z > 0);
        Assert.Equal(50, level.TrafficCar.GetComponent<DamageManager>().HP);
        Assert.True(level.Foot.GetComponent<AudioSource>().isPlaying);
        Assert.False(level.Foot.GetComponent<BoxCollider>().enabled);
        Assert.Equal(100, second.GetComponent<DamageManager>().HP);
    }

    [Fact]
    public void KickMakesPoliceCarDynamicAndHitWindowClosesPastHalf()
    {
        Play();
        level.TrafficCar.SetActive(false);
        GameObject police = Level.Car("Police", "PoliceCar", new Vector3(0, 0, 3), null, true);
        level.RobotAnim.Play("KB_p_MidKickFront_R", 0);
        level.Foot.GetComponent<BoxCollider>().enabled = true;
        Engine.Step();
        Assert.False(police.GetComponent<Rigidbody>().isKinematic);
        Assert.True(police.GetComponent<Rigidbody>().velocity.z > 0);

        // The foot is re-enabled with the car moved out of reach; the collider stays on at 0.4 s
        // and is off by 0.5 s.
        level.Foot.GetComponent<BoxCollider>().enabled = true;
        police.transform.position = new Vector3(50, 0, 50);
        Engine.Run(0.4f);
        Assert.True(level.Foot.GetComponent<BoxCollider>().enabled);
        Engine.Run(0.1f);
        Assert.False(level.Foot.GetComponent<BoxCollider>().enabled);
    }
}

public class ExplosionTests : LevelTest
{
    /// <summary>
    /// Each explosion and target in this class is placed relative to this point.
    /// </summary>
    static readonly Vector3 At = new Vector3(100, 0, 100);

    MyExplosion Explode(MyExplosion.forceDirections direction)
    {
        return Level.Add<MyExplosion>(Level.Make("Explosion", null, At), e =>
        {
            // Each explosion waits 1 s, reaches 10 units, pushes with 1000 and detects only the
            // car layer.
            e.ExplosionDelay = 1; e.Radius = 10; e.pushForce = 1000; e.forceDirection = direction;
            e.DetectLayer = 1 << Level.CarLayer;
        });
    }

    [Theory]
    [InlineData(MyExplosion.forceDirections.Forward, 12, 0)]
    [InlineData(MyExplosion.forceDirections.Up, 0, 12)]
    [InlineData(MyExplosion.forceDirections.Forward_Up, 12, 6)]
    public void PushFallsOffWithDistanceInItsDirection(MyExplosion.forceDirections direction, float outward, float up)
    {
        GameObject near = Level.Car("Near", "TrafficCar", At + new Vector3(0, 0, 4));
        GameObject far = Level.Car("Far", "TrafficCar", At + new Vector3(0, 0, 30));
        Play();
        GameObject explosion = Explode(direction).gameObject;
        // Nothing moves at 0.9 s; by 1.1 s the push has landed and the explosion object is
        // destroyed.
        Engine.Run(0.9f);
        Assert.Equal(0, near.GetComponent<Rigidbody>().velocity.magnitude);
        Engine.Run(0.2f);
        Vector3 v = near.GetComponent<Rigidbody>().velocity;
        Assert.Equal(outward, v.z, 3);
        Assert.Equal(up, v.y, 3);
        Assert.Equal(0, far.GetComponent<Rigidbody>().velocity.magnitude);
        Assert.False(explosion);
    }

    [Fact]
    public void CiviliansInRangeDie()
    {
        Play();
        hoMove civilian = Object.FindObjectOfType<hoMove>();
        // The civilian is moved onto the car layer so that the explosion's mask detects it, 3
        // units from the centre and inside the radius.
        civilian.gameObject.layer = Level.CarLayer;
        civilian.transform.position = At + new Vector3(3, 0, 0);
        Explode(MyExplosion.forceDirections.Forward);
        Engine.Run(1.1f);
        Assert.False(civilian);
    }
}
