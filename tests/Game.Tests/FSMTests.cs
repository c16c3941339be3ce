/*
 * Tests FSMSystem with states that log their enter and leave hooks into the owner, so each
 * assertion reads the order of hook calls. The first added state starts current without being
 * entered, transitions are tried in the order added, and SetCurrentState defers entering to the
 * next Update.
 */
using System.Collections.Generic;
using Xunit;

public class FSMTests
{
	class Owner
	{
		public List<string> log = new List<string>();
		public bool go, stay, back;
	}

	class State : FSMState<Owner>
	{
		readonly string name;
		public State(string name) { this.name = name; }
		public override void DoBeforeEntering(Owner o) { o.log.Add("enter " + name); }
		public override void DoBeforeLeaving(Owner o) { o.log.Add("leave " + name); }
	}

	[Fact]
	public void FirstStateIsCurrentAndTransitionsRunInOrderAdded()
	{
		var owner = new Owner();
		var fsm = new FSMSystem<Owner>();
		State a = new State("a"), b = new State("b"), c = new State("c");
		fsm.AddState(a);
		fsm.AddState(b);
		fsm.AddState(c);
		// Both transitions match once go is set; c was added first, so c is taken and b is never
		// entered.
		a.AddTransition(() => owner.go, c);
		a.AddTransition(() => owner.go, b);

		fsm.Update(owner);
		Assert.Empty(owner.log);

		owner.go = true;
		fsm.Update(owner);
		Assert.Equal(new[] { "leave a", "enter c" }, owner.log);
	}

	[Fact]
	public void SetCurrentStateIsEnteredAtTheNextUpdateThenItsTransitionsAreChecked()
	{
		var owner = new Owner();
		var fsm = new FSMSystem<Owner>();
		State a = new State("a"), b = new State("b");
		fsm.AddState(a);
		fsm.AddState(b);
		b.AddTransition(() => owner.back, a);

		fsm.SetCurrentState(b);
		Assert.Empty(owner.log);

		owner.back = true;
		fsm.Update(owner);
		// A single Update enters b and then leaves it for a.
		Assert.Equal(new[] { "enter b", "leave b", "enter a" }, owner.log);
	}

	[Fact]
	public void SelfTransitionLeavesAndReentersOncePerUpdate()
	{
		var owner = new Owner { stay = true };
		var fsm = new FSMSystem<Owner>();
		State a = new State("a");
		fsm.AddState(a);
		a.AddTransition(() => owner.stay, a);

		fsm.Update(owner);
		fsm.Update(owner);
		Assert.Equal(new[] { "leave a", "enter a", "leave a", "enter a" }, owner.log);
	}
}
