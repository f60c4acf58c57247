// The AI runtime's rules: a controller enters its first state, takes the first transition whose
// conditions hold, passes over a condition that fails, waits for its actions to finish on a
// transition without conditions, fires damage triggers, keeps parameters per owner; the comparers
// of conditions; the AI asset file shipped for the battle's enemy.
using AISystem;
using AISystem.Action;
using AISystem.Actions;
using AISystem.States;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, which these need since each resets and
/// steps the single Engine.
/// </summary>
[Collection("Engine")]
public class AIRuntimeTests
{
	public AIRuntimeTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// Builds a runtime on its own GameObject from a shared asset; the first test relies on
	/// SetAIController giving each runtime parameters of its own.
	/// </summary>
	static AIRuntimeController Run(AIController asset)
	{
		var runtime = new GameObject("AI").AddComponent<AIRuntimeController>();
		runtime.originalController = asset;
		runtime.SetAIController();
		return runtime;
	}

	static AIController Asset(params State[] states)
	{
		var asset = ScriptableObject.CreateInstance<AIController>();
		asset.States.AddRange(states);
		return asset;
	}

	/// <summary>
	/// With no conditions, the transition waits only for the state's actions to finish, as the
	/// second test shows.
	/// </summary>
	static Transition To(State state, params BaseCondition[] conditions)
	{
		var transition = new Transition { to = state };
		transition.conditions.AddRange(conditions);
		return transition;
	}

	/// <summary>
	/// Holds when the owner's bool parameter Go equals check: with Go false, IsGo(false) holds and
	/// IsGo(true) fails.
	/// </summary>
	static GetParameterBool IsGo(bool check)
	{
		return new GetParameterBool { parameterName = "Go", check = check };
	}

	[Fact]
	public void TheFirstTransitionThatHoldsIsTakenAndAFailingConditionIsPassedOver()
	{
		var start = new State { name = "Start" };
		var first = new State { name = "First" };
		var second = new State { name = "Second" };
		// In order: Go true leads to First, Go false to Second, and Go false again to First, so
		// ending in Second proves the earliest match wins.
		start.transitions.Add(To(first, IsGo(true)));
		start.transitions.Add(To(second, IsGo(false)));
		start.transitions.Add(To(first, IsGo(false)));
		var asset = Asset(start, first, second);
		asset.Parameters.Add(new BoolParameter { name = "Go", Value = false });

		var goFalse = Run(asset);
		var goTrue = Run(asset);
		((BoolParameter)goTrue.GetParameter("Go")).Value = true;

		// The first step only enters Start; neither runtime has moved yet, whatever its Go.
		Engine.Step();
		Assert.Equal("Start", goFalse.CurrentState.name);
		Assert.Equal("Start", goTrue.CurrentState.name);

		// Second step: goFalse fails the first transition and takes the second, while goTrue takes
		// the first.
		Engine.Step();
		Assert.Equal("Second", goFalse.CurrentState.name);
		Assert.Equal("First", goTrue.CurrentState.name);
		// Each owner has its own copy: the asset's value is untouched and keeps between frames.
		Assert.False(((BoolParameter)asset.GetParameter("Go")).Value);
		Assert.True(((BoolParameter)goTrue.GetParameter("Go")).Value);
	}

	[Fact]
	public void AnActionThatFinishesLetsTheStateGoAndOneThatDoesNotKeepsIt()
	{
		var end = new State { name = "End" };
		var logging = new State { name = "Logging" };
		logging.actions.Add(new Log { message = "waiting" });
		logging.transitions.Add(To(end));
		var thinking = new State { name = "Thinking" };
		// The asset has no parameter named Missing, yet the test expects this action to finish.
		thinking.actions.Add(new ThinkingNextAttackId { outputIntParameter = "Missing" });
		thinking.transitions.Add(To(end));

		var neverDone = Run(Asset(logging, end));
		var done = Run(Asset(thinking, end));
		// Over five frames the Log action never finishes, so its conditionless transition never
		// fires.
		Engine.Run(5);

		Assert.Equal("Logging", neverDone.CurrentState.name);
		Assert.False(neverDone.CurrentState.actions[0].IsFinished);
		Assert.Equal("End", done.CurrentState.name);
	}

	[Fact]
	public void AnIntComparer()
	{
		var asset = Asset();
		asset.Parameters.Add(new IntParameter { name = "Count", Value = 3 });
		var runtime = Run(asset);
		// Each call builds a fresh condition and calls OnEnter before Validate. With Count 3: 3
		// equals 3, 3 is greater than 2, and 3 is not less than 3.
		System.Func<IntComparer, int, bool> check = (comparer, value) =>
		{
			var condition = new GetParameterInt { parameterName = "Count", comparer = comparer, value = value, owner = runtime };
			condition.OnEnter();
			return condition.Validate();
		};

		Assert.True(check(IntComparer.Equal, 3));
		Assert.False(check(IntComparer.NotEqual, 3));
		Assert.True(check(IntComparer.Greater, 2));
		Assert.False(check(IntComparer.Less, 3));
	}

	[Fact]
	public void AFloatComparerOnATimeCounterThatCountsUp()
	{
		var runtime = Run(Asset());
		// The counter starts at 4, so at that bound the inclusive comparers hold and the strict
		// ones fail.
		runtime.timeCounters["Seen"] = 4f;
		System.Func<FloatComparer, float, bool> check = (comparer, value) =>
			new TimeCounter { valueName = "Seen", comparer = comparer, value = value, owner = runtime }.Validate();

		Assert.True(check(FloatComparer.GreaterEqual, 4f));
		Assert.False(check(FloatComparer.Greater, 4f));
		Assert.True(check(FloatComparer.LessEqual, 4f));
		Assert.False(check(FloatComparer.Less, 4f));

		// One step later the counter has grown past 4, so Greater 4 holds.
		Engine.Step();
		Assert.True(check(FloatComparer.Greater, 4f));
		// A counter that was never set fails even Less 1, so a missing name is not read as zero.
		Assert.False(new TimeCounter { valueName = "Unknown", comparer = FloatComparer.Less, value = 1f, owner = runtime }.Validate());
	}

	[Fact]
	public void ACheckBoolOnADamageTrigger()
	{
		var guarded = new DamageData { IsGuard = true };
		var unguarded = new DamageData();

		// Ignore holds for any damage; True needs IsGuard set and False needs it clear.
		Assert.True(new OnDamage { isGuard = CheckBool.Ignore }.CompareDamage(guarded));
		Assert.True(new OnDamage { isGuard = CheckBool.True }.CompareDamage(guarded));
		Assert.False(new OnDamage { isGuard = CheckBool.True }.CompareDamage(unguarded));
		Assert.False(new OnDamage { isGuard = CheckBool.False }.CompareDamage(guarded));

		var idle = new State { name = "Idle" };
		var hit = new State { name = "Guarded" };
		var trigger = new OnDamage { isGuard = CheckBool.True };
		trigger.transitions.Add(To(hit));
		var asset = Asset(idle, hit);
		asset.Triggers.Add(trigger);
		var runtime = Run(asset);
		Engine.Step();

		runtime.InvokeDamage(unguarded);
		Assert.Equal("Idle", runtime.CurrentState.name);
		// The state changes inside InvokeDamage, with no step between it and the check.
		runtime.InvokeDamage(guarded);
		Assert.Equal("Guarded", runtime.CurrentState.name);
	}

	[Fact]
	public void TheEnemyAssetFileIsRead()
	{
		// as gives null for a resource of another type, so NotNull checks the type as well as the
		// path.
		var asset = Resources.Load("AISystem/Monster/AI000000") as AIController;
		Assert.NotNull(asset);

		var runtime = Run(asset);
		Engine.Step();

		// The runtime's own controller keeps the file's order of states, and Wait, the first, is
		// entered.
		Assert.Equal(new[] { "Wait", "Chase", "Attack" }, runtime.controller.States.ConvertAll(s => s.name));
		Assert.Equal("Wait", runtime.CurrentState.name);
		Assert.IsType<GameObjectParameter>(runtime.GetParameter("Target"));
		Assert.Equal(10000001, ((IntParameter)runtime.GetParameter("AttackSkillId")).Value);
	}
}
