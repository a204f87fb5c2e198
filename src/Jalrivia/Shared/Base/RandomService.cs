using System.Collections.Generic;
using System.Linq;

namespace Jalrivia.Shared.Base
{
	/// <summary>
	/// The game's random numbers, from one generator that Seed restarts.
	/// </summary>
	public class RandomService : BaseMonoBehaviour
	{
		public static RandomService Instance
		{
			get { return ServiceLocator.Get<RandomService>(); }
		}

		private System.Random random = new System.Random();

		public int Seed
		{
			set { random = new System.Random(value); }
		}

		/// <summary>
		/// An int from min (included) to max (excluded).
		/// </summary>
		public int Range(int min, int max)
		{
			return random.Next(min, max);
		}

		public T RandomValue<T>(IList<T> values)
		{
			return values[random.Next(values.Count)];
		}

		/// <summary>
		/// The dictionary's values in random order.
		/// </summary>
		public IEnumerable<TValue> RandomValues<TKey, TValue>(IDictionary<TKey, TValue> map)
		{
			return map.Values.OrderBy(v => random.Next()).ToList();
		}
	}
}
