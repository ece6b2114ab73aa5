/*
 * Lets an option run an action instead of cycling a value.
 */
namespace Common.Options
{
	public interface IOptionTrigger
	{
		/// <summary>
		/// Option.Select calls this when the option's value implements the interface.
		/// </summary>
		void OnSelect();
	}
}
