// Stand-in for the Google Analytics v4 plugin: the event a LogEvent call would send.
using System.Text;

public class EventHitBuilder
{
	private readonly StringBuilder text = new StringBuilder();

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		// Repeated calls append both values here; the plugin's setter keeps only the last.
		this.text.Append(" category=").Append(eventCategory);
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		this.text.Append(" action=").Append(eventAction);
		return this;
	}

	public EventHitBuilder SetCustomDimension(int dimensionNumber, string value)
	{
		this.text.Append(" cd").Append(dimensionNumber).Append('=').Append(value);
		return this;
	}

	public EventHitBuilder SetCustomMetric(int metricNumber, string value)
	{
		this.text.Append(" cm").Append(metricNumber).Append('=').Append(value);
		return this;
	}

	public override string ToString()
	{
		return this.text.ToString().Trim();
	}
}
