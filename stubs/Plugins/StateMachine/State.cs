// Stand-in for the ByTheTale.StateMachine library's State<TState, TMachine> (a state of a MachineBehaviour).
namespace ByTheTale.StateMachine
{
	public abstract class State<TState, TMachine>
		where TState : State<TState, TMachine>
		where TMachine : MachineBehaviour<TState, TMachine>
	{
		// The machine that owns this state; set when the machine adds the state.
		protected internal TMachine m_Machine;

		// Runs when the machine moves into this state.
		public virtual void Enter() { }

		// Runs once a frame (the machine's Update) while this is the current state.
		public virtual void Execute() { }

		// Runs when the machine leaves this state.
		public virtual void Exit() { }
	}
}
