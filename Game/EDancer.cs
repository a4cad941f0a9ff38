/// <summary>
/// The dancers; each name is also the suffix of the dancer's scene, "Dancer_" + name.
/// </summary>
public enum EDancer
{
	BetoC3,
	GinaC3,
	KassC1
}
