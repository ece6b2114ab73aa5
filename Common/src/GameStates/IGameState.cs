using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Common.GameStates
{
	/// <summary>
	/// One node of a linked chain of game states with nested substates.
	/// </summary>
	public interface IGameState
	{
		/// <summary>
		/// Gets or Sets the preceding object.
		/// </summary>
		IGameState Previous { get; set; }
	
		/// <summary>
		/// Gets or Sets the next state.
		/// </summary>
		IGameState Next { get; set; }
	
		/// <summary>
		/// Determines whether the state is completed and return the execution outside.
		/// </summary>
		bool IsComplete { get; }

		/// <summary>
		/// Suspends the current state outside of the chain.
		/// </summary>
		bool IsSuspended { set; get; }

		void Add(IGameState sub);
		void LoadContent();
		void UnloadContent();
		void Update(GameTime gameTime);
		void Draw(GameTime gameTime);

		/// <summary>
		/// Finds a state by its runtime type.
		/// </summary>
		IGameState GetState(Type type);
	}
}
