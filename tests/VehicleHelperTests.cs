/*
 * Tests vehicle helper components on cars and bodies built in code, with Kart making floors, cars
 * and child objects. Floor places a box whose top face sits at the given height, and Driven
 * activates a built car. Each test sets inputs or positions, steps the engine host and checks the
 * physical result. The results covered are how far cars get on different grip, which ground
 * material is found, the velocity an impulse or antiroll bar adds, when skidmarks attach to a
 * wheel, and where an AI wheel sits and how far it turns.
 */
using BRIDAVEX;
using UnityEngine;
using Xunit;

public class VehicleHelperTests : EngineTest
{
    static BoxCollider Floor(float x, float top, float width)
    {
        BoxCollider floor = Kart.Ground(top).GetComponent<BoxCollider>();
        // The box is 1 high, so centring it 0.5 below top puts its upper face at top. The width
        // runs along X and the box is 400 deep along Z.
        floor.transform.position = new Vector3(x, top - 0.5f, 0);
        floor.size = new Vector3(width, 1, 400);
        return floor;
    }

    static GameObject Driven(float x)
    {
        GameObject car = Kart.Build("Untagged", new Vector3(x, 0, 0));
        car.SetActive(true);
        return car;
    }

    // No spring or damper, so only the antiroll bar pushes the body.
    static WheelCollider Wheel(GameObject body, float x)
    {
        WheelCollider wheel = Kart.Child(body, "Wheel", new Vector3(x, 0, 0)).AddComponent<WheelCollider>();
        wheel.suspensionSpring = new JointSpring();
        return wheel;
    }

    [Fact]
    public void Helpers_GroundMaterialGripLimitsHowFastACarPullsAway()
    {
        PhysicMaterial ice = new PhysicMaterial();
        // Only the ice material is listed, with grip 0.1, and the other floor uses no listed
        // material.
        new GameObject("GroundMaterials").AddComponent<GroundMaterialManager>().groundMaterials =
            new[] { new GroundMaterial { physicMaterial = ice, grip = 0.1f } };
        Floor(-20, 0, 20);
        // The floors cover x -30 to -10 and x 10 to 30, so each car starts on its own floor, with
        // the right-hand one on ice.
        Floor(20, 0, 20).sharedMaterial = ice;
        Kart.Race(true, 0, new Vector3(0, 0, 100));
        GameObject road = Driven(-20), rink = Driven(20);
        EngineHost.Step();
        for (int i = 0; i < 50; i++)
        {
            foreach (GameObject car in new[] { road, rink })
            {
                car.GetComponent<VehicleController>().throttleInput = 1f;
                car.GetComponent<VehicleController>().handbrakeInput = 0f;
            }
            EngineHost.Step();
        }
        float onRoad = road.transform.position.z, onIce = rink.transform.position.z;
        Assert.True(onRoad > 1f);
        // The ice car must still move a little, but it must reach less than 70% of the road car's
        // distance after 50 steps.
        Assert.InRange(onIce, 0.05f, onRoad * 0.7f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Helpers_UnknownGroundMaterialFallsBackToDefaults()
    {
        GroundMaterialManager manager = new GameObject("GroundMaterials").AddComponent<GroundMaterialManager>();
        manager.groundMaterials = new[] { new GroundMaterial { physicMaterial = new PhysicMaterial() } };
        // A material that is not in the list gives null, even a new one with the same settings,
        // because entries are matched by the material instance.
        Assert.Null(manager.GetGroundMaterial(new PhysicMaterial()));
        Assert.Same(manager.groundMaterials[0], manager.GetGroundMaterial(manager.groundMaterials[0].physicMaterial));
    }

    [Fact]
    public void Helpers_ImpulseKeyAddsItsVelocityOncePerPress()
    {
        GameObject body = new GameObject("Car");
        Rigidbody rb = body.AddComponent<Rigidbody>();
        body.AddComponent<RigidbodyImpulse>().direction = new Vector3(0, 2, 0);
        // The key is held through the whole 0.1 s run and never released, and the asserted Y
        // velocity of 6 is three times the direction's 2.
        EngineHost.SetKey(KeyCode.E, true);
        EngineHost.Run(0.1f);
        Assert.Equal(new Vector3(0, 6, 0), rb.velocity);
    }

    [Theory]
    [InlineData(0.5f, 1, -1, 0f)]         // left more compressed: left up, right down
    [InlineData(-5f, -1, 1, 0.00667f)]    // left in the air counts as fully out: the right wheel is pushed up
    public void Helpers_AntirollPushesCompressedWheelUpAndTheOtherDown(float leftTop, int left, int right, float lift)
    {
        // Each floor lies under one wheel, with the left top at leftTop and the right top at 0.3.
        // A higher left floor compresses the left wheel more.
        Floor(-1, leftTop, 1.9f);
        Floor(1, 0.3f, 1.9f);
        GameObject body = new GameObject("Car");
        // The body is kept inactive until both wheels are assigned, so the antiroll component
        // starts with them already in place.
        body.SetActive(false);
        body.transform.position = new Vector3(0, 1, 0);
        Rigidbody rb = body.AddComponent<Rigidbody>();
        rb.mass = 1000;
        CarAntiroll antiroll = body.AddComponent<CarAntiroll>();
        EngineHost.SetField(antiroll, "WheelL", Wheel(body, -1));
        EngineHost.SetField(antiroll, "WheelR", Wheel(body, 1));
        body.SetActive(true);
        EngineHost.Step();
        // Subtracting the body velocity from the point velocity leaves only the rotation, so the
        // sign tells whether that side moves up or down.
        Assert.Equal(left, System.Math.Sign(rb.GetPointVelocity(new Vector3(-1, 1, 0)).y - rb.velocity.y));
        Assert.Equal(right, System.Math.Sign(rb.GetPointVelocity(new Vector3(1, 1, 0)).y - rb.velocity.y));
        // With both wheels grounded the two pushes cancel and the net lift is 0. With only the
        // right wheel grounded, the body gains a small upward velocity.
        Assert.Equal(lift, rb.velocity.y, 4);
    }

    [Fact]
    public void Helpers_SkidmarksFollowTheWheelOnlyInHardTurns()
    {
        Kart.Ground();
        Kart.Race(false, 0, new Vector3(0, 0, 100));
        GameObject car = Kart.Build();
        VehicleController vc = car.GetComponent<VehicleController>();
        GameObject skid = Kart.Child(car, "Skidmarks", new Vector3(-0.8f, -0.4f, -1.2f));
        TrailRenderer trail = skid.AddComponent<TrailRenderer>();
        trail.enabled = false;
        Transform wheel = vc.wheels[2].wheelTransform;
        EngineHost.SetField(skid.AddComponent<Skidmarks>(), "visualWheel", wheel);
        car.SetActive(true);
        EngineHost.Run(0.1f);
        // While the car drives straight, the skidmark object stays unparented.
        Assert.Null(skid.transform.parent);

        // Steering at -0.8 counts as a hard turn, so the trail switches on and the object is
        // parented to the wheel at its offset. Steering at 0.3 does not count, so the object is
        // let go again.
        vc.steerInput = -0.8f;
        EngineHost.Step();
        Assert.True(trail.enabled);
        Assert.Same(wheel, skid.transform.parent);
        Assert.InRange(Vector3.Distance(wheel.TransformPoint(skid.GetComponent<Skidmarks>().offset), skid.transform.position), 0f, 1e-4f);

        vc.steerInput = 0.3f;
        EngineHost.Step();
        Assert.Null(skid.transform.parent);
        vc.steerInput = 1f;
        // With resetTime set, even full steering leaves the trail off and the object unparented.
        vc.resetTime = 1f;
        EngineHost.Step();
        Assert.False(trail.enabled);
        Assert.Null(skid.transform.parent);
    }

    [Fact]
    public void Helpers_AIWheelRestsOnGroundSpinsWithSpeedAndSprinklesSlip()
    {
        Kart.Ground();
        GameObject body = new GameObject("Car");
        // The collider sits 0.7 above the ground, and the visual wheel is expected to rest at 0.5.
        body.transform.position = new Vector3(0, 0.7f, 0);
        Rigidbody rb = body.AddComponent<Rigidbody>();
        // The body is kinematic, so gravity does not move it and its velocity stays as set.
        rb.isKinematic = true;
        rb.velocity = new Vector3(0, 0, 5);
        GameObject visual = new GameObject("Tire");
        visual.SetActive(false);
        AIWheelAlign align = visual.AddComponent<AIWheelAlign>();
        EngineHost.SetField(align, "correspondingCollider", Wheel(body, 0));
        EngineHost.SetField(align, "SlipPrefab", new GameObject("Slip"));
        visual.SetActive(true);
        // Turning at 573 degrees a second for 0.2 s gives the 114.6 degrees asserted below.
        EngineHost.Run(0.2f);
        Assert.Equal(new Vector3(0, 0.5f, 0), visual.transform.position);
        // 5 m/s on a 0.5 m wheel is 95.5 rpm: 573 degrees a second
        Assert.Equal(114.6f, align.rotationValue, 1);
        // Straight motion gives no slip, so no slip prefab is spawned.
        Assert.Null(GameObject.Find("Slip(Clone)"));

        // Adding 2 sideways makes the wheel slip. Lifting the body to 5 takes the wheel off the
        // ground, so it hangs at 4.7.
        rb.velocity = new Vector3(2, 0, 5);
        body.transform.position = new Vector3(0, 5, 0);
        EngineHost.Step();
        Assert.Equal(new Vector3(0, 4.7f, 0), visual.transform.position);
        body.transform.position = new Vector3(0, 0.7f, 0);
        EngineHost.Run(0.1f);
        // Back on the ground and sliding sideways, the wheel spawns five slip prefabs during the
        // 0.1 s run.
        Assert.Equal(5, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Slip(Clone)").Length);
    }
}
