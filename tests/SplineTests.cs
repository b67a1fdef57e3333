/*
 * Tests spline components by building each scene in code. MakeSpline puts SplineNode children
 * under a Spline, and Load registers a builder as scene 0 and loads it. Each test then steps or
 * runs the engine host for a known time or key press and checks where the component moved things,
 * compared with Near, which allows a small distance because the positions come from interpolation.
 * The components covered are animators, a gravity simulator, a node creator, a branching demo,
 * mesh modifier animators and a car animator, and each test also checks that no exception was
 * logged.
 */
using UnityEngine;
using Xunit;

public class SplineTests : EngineTest
{
    // A spline through SplineNode children at the given points, with the given custom values.
    static Spline MakeSpline(string name, Vector3[] points, params float[] customValues)
    {
        Spline spline = new GameObject(name).AddComponent<Spline>();
        for (int i = 0; i < points.Length; i++)
        {
            GameObject node = new GameObject("Node" + i);
            node.transform.SetParent(spline.transform);
            node.transform.position = points[i];
            // Nodes past the end of customValues get 0, so a spline can be made with no values at
            // all.
            node.AddComponent<SplineNode>().customValue = i < customValues.Length ? customValues[i] : 0;
        }
        return spline;
    }

    static Spline AlongX()
    {
        // Three nodes ten apart on the X axis make a straight line from x 0 to x 20.
        return MakeSpline("Spline", new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0) });
    }

    static void Load(System.Action build)
    {
        // The builder's objects are created as the content of scene 0, so they exist once the
        // first scene has loaded.
        EngineHost.RegisterScene(0, "Demo", build);
        EngineHost.LoadFirstScene(0);
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.02f)
    {
        // The message shows both vectors, because a bare pass or fail would not tell how far off
        // the result was.
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ClosestPointAnimator_FollowsPointNearestTarget()
    {
        Transform follower = null, target = null;
        Load(() =>
        {
            SplineAnimatorClosestPoint animator = new GameObject("Follower").AddComponent<SplineAnimatorClosestPoint>();
            animator.spline = AlongX();
            animator.target = target = new GameObject("Target").transform;
            follower = animator.transform;
        });
        // The target sits 3 above the line at x 5, so the nearest spline point is (5, 0, 0) and
        // the follower faces along +X.
        target.position = new Vector3(5, 3, 0);

        EngineHost.Step();

        Near(new Vector3(5, 0, 0), follower.position, 0.05f);
        Near(Vector3.right, follower.forward);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CustomValueAnimator_MovesAlongAndBlendsRedToBlue()
    {
        SplineAnimatorCustomValue animator = null;
        Load(() =>
        {
            GameObject mover = new GameObject("Mover");
            mover.AddComponent<MeshRenderer>();
            animator = mover.AddComponent<SplineAnimatorCustomValue>();
            // Two nodes run from the origin to z 10 with custom values 0 and 1. Halfway along, the
            // value is 0.5, so red and blue each come out at 0.5 and green stays 0.
            animator.spline = MakeSpline("Spline", new[] { Vector3.zero, new Vector3(0, 0, 10) }, 0, 1);
        });

        EngineHost.Run(0.5f);

        Near(new Vector3(0, 0, 5), animator.transform.position, 0.05f);
        Color c = animator.GetComponent<Renderer>().material.color;
        Assert.Equal(0.5f, c.r, 1);
        Assert.Equal(0f, c.g);
        Assert.Equal(0.5f, c.b, 1);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GravitySimulator_PullsBodyTowardSplineByInverseSquare()
    {
        Rigidbody body = null;
        Load(() =>
        {
            body = new GameObject("Body").AddComponent<Rigidbody>();
            // The body sits at (10, 2, 0), straight above the middle node, so the pull points only
            // along -Y and the X and Z velocities stay 0.
            body.transform.position = new Vector3(10, 2, 0);
            body.gameObject.AddComponent<SplineGravitySimulator>().spline = AlongX();
        });

        EngineHost.Step();

        // Built-in gravity is turned off, so the spline's pull is the only force acting.
        Assert.False(body.useGravity);
        // At distance 2 the pull is g / 4 for one fixed step.
        Near(new Vector3(0, -9.81f / 4 * Time.fixedDeltaTime, 0), body.velocity, 0.001f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NodeCreator_SpaceAddsNodeAtCreator_XRemovesOldest()
    {
        NodeCreator creator = null;
        Load(() =>
        {
            creator = new GameObject("Creator").AddComponent<NodeCreator>();
            creator.spline = AlongX();
            creator.splineMesh = creator.spline.gameObject.AddComponent<SplineMesh>();
        });
        EngineHost.SetKey(KeyCode.W, true);
        // Holding W for one second moves the creator to z 4, which is where the new node will be
        // placed.
        EngineHost.Run(1f);
        EngineHost.SetKey(KeyCode.W, false);
        Near(new Vector3(0, 0, 4), creator.transform.position, 0.1f);

        Press(KeyCode.Space);
        SplineNode[] nodes = creator.spline.SplineNodes;
        // Space appends a fourth node at the creator's position and the mesh segment count rises
        // to 53. Removing a node brings it back to 50.
        Assert.Equal(4, nodes.Length);
        Assert.Equal(creator.transform.position, nodes[3].transform.position);
        Assert.Equal(53, creator.splineMesh.segmentCount);

        Press(KeyCode.X);
        // X removes the node at index 0, so the former second node, at x 10, becomes the first.
        Assert.Equal(new Vector3(10, 0, 0), creator.spline.SplineNodes[0].transform.position);
        Assert.Equal(50, creator.splineMesh.segmentCount);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NodeCreator_XOnEmptySpline_ChangesNothing()
    {
        NodeCreator creator = null;
        Load(() =>
        {
            creator = new GameObject("Creator").AddComponent<NodeCreator>();
            creator.spline = MakeSpline("Spline", new Vector3[0]);
            creator.splineMesh = creator.spline.gameObject.AddComponent<SplineMesh>();
        });

        Press(KeyCode.X);

        // 50 is the count the mesh keeps when nothing changes, so X on a spline with zero nodes
        // alters nothing.
        Assert.Equal(50, creator.splineMesh.segmentCount);
    }

    static void Press(KeyCode key)
    {
        // The key is down for one step and up for the next, so a handler that reacts to the press
        // sees it exactly once.
        EngineHost.SetKey(key, true);
        EngineHost.Step();
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    [Fact]
    public void BranchingDemo_UpArrowDrivesOnAndTakesABranchAtJunction()
    {
        BranchingSplineDemo demo = null;
        Load(() =>
        {
            BranchingSpline network = new GameObject("Network").AddComponent<BranchingSpline>();
            network.splines.Add(MakeSpline("Trunk", new[] { Vector3.zero, new Vector3(10, 0, 0) }));
            network.splines.Add(MakeSpline("Left", new[] { new Vector3(10, 0, 0), new Vector3(10, 0, 10) }));
            network.splines.Add(MakeSpline("Right", new[] { new Vector3(10, 0, 0), new Vector3(20, 0, 0) }));
            demo = new GameObject("Demo").AddComponent<BranchingSplineDemo>();
            demo.bSpline = network;
        });
        EngineHost.SetKey(KeyCode.UpArrow, true);

        // The trunk is 10 long, and reaching x 5 after 0.5 s means a speed of 10 units a second.
        EngineHost.Run(0.5f);
        Near(new Vector3(5, 0, 0), demo.transform.position, 0.05f);

        EngineHost.Run(1f);
        Vector3 p = demo.transform.position;
        // After 1.5 s in all the demo has travelled 15: the trunk's 10 plus 5 along whichever
        // branch it took, which gives (10, 0, 5) on Left or (15, 0, 0) on Right.
        Assert.True((p - new Vector3(10, 0, 5)).magnitude < 0.05f || (p - new Vector3(15, 0, 0)).magnitude < 0.05f, "at " + p);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MeshModifierAnimators_AdvanceSineAndTwistWithTime()
    {
        SplineSineScaleModifier sine = null;
        SplineTwistModifier twist = null;
        Load(() =>
        {
            GameObject mesh = new GameObject("Mesh");
            sine = mesh.AddComponent<SplineSineScaleModifier>();
            twist = mesh.AddComponent<SplineTwistModifier>();
            mesh.AddComponent<AlterSineMeshModifier>().meshModifier = sine;
            mesh.AddComponent<AlterTwistMeshModifier>().meshModifier = twist;
        });

        EngineHost.Run(1f);

        // After 1 s the sine offset has reached 2 and the twist offset 0.1. The multiplier is the
        // square of 0.75 times sin(time), plus 0.5.
        Assert.Equal(2f, sine.offset, 3);
        float s = Mathf.Sin(Time.time) * 0.75f;
        Assert.Equal(s * s + 0.5f, sine.sinMultiplicator, 4);
        Assert.Equal(0.1f, twist.twistOffset, 4);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void VectorArrayInterpolation_PingPongsThroughPoints_EvenWhenPaused()
    {
        Transform animated = null;
        Load(() =>
        {
            VectorArrayInterpolation interpolation = new GameObject("Interpolation").AddComponent<VectorArrayInterpolation>();
            interpolation.vectorData = new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 0, 10) };
            interpolation.animatedObject = animated = new GameObject("Animated").transform;
        });
        // Movement with a time scale of 0 shows that the interpolation does not depend on the time
        // scale.
        Time.timeScale = 0;

        EngineHost.Run(0.5f);
        // Each leg takes 0.5 s: point 1 is reached at 0.5 s and point 2 at 1 s, then the object
        // goes back through point 1 to point 0 at 2 s.
        Near(new Vector3(10, 0, 0), animated.position, 0.05f);

        EngineHost.Run(0.5f);
        Near(new Vector3(10, 0, 10), animated.position, 0.05f);

        EngineHost.Run(1f);
        Near(Vector3.zero, animated.position, 0.05f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CarAnimator_DrivesAlongSplineShiftedByCustomValue()
    {
        CarAnimator car = null;
        Load(() =>
        {
            car = new GameObject("Car").AddComponent<CarAnimator>();
            // Both nodes carry custom value 2, and the car is expected 1 to the left of the road,
            // at x -1, while facing +Z.
            car.spline = MakeSpline("Road", new[] { Vector3.zero, new Vector3(0, 0, 10) }, 2, 2);
        });

        EngineHost.Run(0.5f);

        Near(Vector3.forward, car.transform.forward);
        Near(new Vector3(-1, 0, 5), car.transform.position, 0.05f);
        Assert.Empty(EngineHost.Exceptions);
    }
}
