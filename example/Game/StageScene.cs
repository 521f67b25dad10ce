using UnityEngine;

/// <summary>
/// The one stage layout every stage scene shares. One world unit is one pixel; the camera sits at
/// the origin, so the screen shows x -375..375 and y -667..667.
///
/// The ball rests on the start bar. With gravity 2000 and the jump powers below:
/// Right  (300, 1000) lands on the goal bar (a clear, and a nice one in one step) and passes the gem;
/// Left   (-300, 1000) lands back on the start bar and slides into the wall at its left end;
/// Left2  (-700, 1400) flies into the damage part (a miss by damage);
/// Right2 (700, 1400) flies over the goal and off the right of the screen (a miss by screen-out).
/// The physics has no friction, so a landing ball slides on: the start bar has a wall at each end,
/// and from the left wall Left and Left2 go straight up (the damage part hangs above that wall)
/// and Right lands back at the right one, from where Right reaches the goal again.
/// The moving parts sit above every path and the block factory drops its blocks below the bars.
/// </summary>
public static partial class GameHost
{
	private const float BarTop = -300f;
	private const float BallRadius = 25f;

	private static void BuildStage()
	{
		Physics2D.gravity = new Vector2(0f, -2000f);

		MakeCamera();

		GameObject set = Make("STAGE_SET", null);
		set.AddComponent<Stage>();
		set.AddComponent<StageRule>();

		GameObject background = Make("background", set.transform);
		background.AddComponent<SpriteRenderer>();
		background.AddComponent<ImageWidthScaler>();
		background.AddComponent<DeviceWallScaler>();

		Make("orange_filter", set.transform);

		// The image before the ball: Ball.Start restarts the image's animation, which BallImg.Start
		// sets up.
		GameObject ballImg = Make("BallImg", set.transform);
		ballImg.AddComponent<SpriteRenderer>();
		ballImg.AddComponent<Animator>();
		BallImg img = ballImg.AddComponent<BallImg>();

		GameObject ballRoot = Make("BallRoot", set.transform, 0f, BarTop + BallRadius);
		GameObject ball = Make("Ball", ballRoot.transform);
		ball.tag = "Ball";
		ball.AddComponent<Rigidbody2D>();
		ball.AddComponent<CircleCollider2D>().radius = BallRadius;
		ball.AddComponent<TrailRenderer>();
		Ball ctrl = ball.AddComponent<Ball>();
		ctrl.jump_power = new Vector2(300f, 1000f);
		ctrl.jump_power_x2 = new Vector2(700f, 1400f);
		Host.SetField(img, "m_Ball", ball);

		MakeBar("start_bar", set.transform, -142.5f, BarTop - 15f, 425f, 30f);
		MakeBar("start_wall", set.transform, -340f, BarTop + 30f, 30f, 60f);
		MakeBar("start_stop", set.transform, 55f, BarTop + 15f, 30f, 30f);
		MakeBar("goal_bar", set.transform, 300f, BarTop - 15f, 120f, 30f);

		GameObject goal = Make("goal", set.transform, 300f, BarTop + BallRadius);
		goal.tag = "Goal";
		MakeTrigger(goal, 30f);

		MakeGem("gem", set.transform).transform.localPosition = new Vector3(210f, -65f, 0f);

		GameObject damage = Make("damage", set.transform, -300f, 140f);
		damage.tag = "Damage";
		damage.AddComponent<parts_damage>();
		MakeTrigger(damage, 30f);

		// The parts' parent is not at the origin, so a lift that mixes world and local positions
		// shows it.
		GameObject parts = Make("parts", set.transform, 0f, 450f);
		MakeBar("parts_lift_h", parts.transform, -250f, 0f, 120f, 20f).AddComponent<parts_lift_h>();
		MakeBar("parts_lift_v", parts.transform, -20f, -50f, 120f, 20f).AddComponent<parts_lift_v>();
		GameObject rotate = MakeBar("parts_rotate", parts.transform, 150f, 90f, 80f, 20f);
		rotate.AddComponent<parts_rotate>();
		Make("rotaion_pivot", rotate.transform, 0f, -60f);
		GameObject rotbar = MakeBar("parts_rotbar", parts.transform, 300f, 0f, 160f, 16f);
		rotbar.AddComponent<Rigidbody2D>().isKinematic = true;
		rotbar.AddComponent<parts_rotbar>();

		StageMovingBlockFactory factory = Make("block_factory", set.transform, 0f, -450f).AddComponent<StageMovingBlockFactory>();
		Host.SetField(factory, "m_BlockPartsList", new GameObject[] { Resources.Load<GameObject>("Stage/parts/movingbox") });
		Host.SetField(factory, "m_Rates", new float[] { 1f });

		Transform canvas = MakeCanvas("UICanvas", set.transform).transform;
		MakeImage("black_filter", canvas);

		JumpButton jump = MakeUI("JumpButtons", canvas).AddComponent<JumpButton>();
		MakeButton("LeftButton", jump.transform, jump.OnLeftButton);
		MakeButton("RightButton", jump.transform, jump.OnRightButton);
		MakeButton("Left2Button", jump.transform, jump.OnLeft2Button);
		MakeButton("Right2Button", jump.transform, jump.OnRight2Button);

		StepCount step = MakeUI("StepCount", canvas).AddComponent<StepCount>();
		Host.SetField(step, "m_ClearStep1keta", MakeNumber("ClearStep1keta", step.transform, StageNumber, 1).gameObject);
		Host.SetField(step, "m_ClearStep2keta", MakeNumber("ClearStep2keta", step.transform, StageNumber, 2).gameObject);
		Host.SetField(step, "m_CurrentStep", MakeNumber("CurrentStep", step.transform, StageNumber, 2).gameObject);
	}

	// A solid part the ball stands on: a box collider, and the shadow every bar casts.
	private static GameObject MakeBar(string name, Transform parent, float x, float y, float width, float height)
	{
		GameObject bar = Make(name, parent, x, y);
		bar.tag = "Bar";
		bar.layer = LayerMask.NameToLayer("stage_parts");
		bar.AddComponent<AutoShadowSprite>();
		bar.GetComponent<PolygonCollider2D>().points = BoxPoints(width, height);
		return bar;
	}

	private static void MakeTrigger(GameObject go, float radius)
	{
		CircleCollider2D trigger = go.AddComponent<CircleCollider2D>();
		trigger.radius = radius;
		trigger.isTrigger = true;
	}
}
