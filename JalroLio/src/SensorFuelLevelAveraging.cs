/*
 * Keeps a time window of fuel-level readings and their mean: each call drops readings older than
 * deltaTime seconds relative to the new one, appends the new reading, and recomputes
 * averagingPercent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JalroLio;

public class SensorFuelLevelAveraging
{
	[JsonIgnore]
	public float averagingPercent = 0f;
	public int deltaTime = 0; // сек, разница во времени между рамеруами замеров

	List<ItemFuelLevelSignaling> items = new List<ItemFuelLevelSignaling>();

	public void AveragingPercent(float percent, int tankMax)
	{
		if (items.Count > 0)
		{
			ItemFuelLevelSignaling itemFuelLevelSignalingCurrent = new ItemFuelLevelSignaling(percent, tankMax);
			ItemFuelLevelSignaling itemFuelLevelSignalingFirst = items.First();
			System.TimeSpan ts = itemFuelLevelSignalingCurrent.TimeLevel - itemFuelLevelSignalingFirst.TimeLevel;
			// Readings are appended in call order, so the oldest sit at the front; with deltaTime
			// 0, any earlier reading with an older timestamp is removed.
			while (ts.TotalSeconds > deltaTime)
			{
				items.RemoveAt(0);
				if (items.Count <= 0)
				{
					break;
				}
				itemFuelLevelSignalingFirst = items.First();
				ts = itemFuelLevelSignalingCurrent.TimeLevel - itemFuelLevelSignalingFirst.TimeLevel;
			}
			items.Add(itemFuelLevelSignalingCurrent);

			float fuelA = 0;
			for (int i = 0; i < items.Count; i++)
			{
				fuelA = fuelA + items[i].Percent;
			}
			// The count is at least one here, because the current reading was just added.
			averagingPercent = fuelA / items.Count;
		}
		else
		{
			items.Add(new ItemFuelLevelSignaling(percent, tankMax));
			averagingPercent = percent;
		}
	}
}
