namespace GameCore
{
	/// <summary>The medals, in the order of their ACHIEVEMENT_NN keys.</summary>
	public enum Achievement
	{
		BronzeStar,
		SilverStar,
		GoldStar,
		WorldTraveler,
		TotalDancer,
		BronzeClass,
		SilverClass,
		GoldClass,
		MellatroFan,
		MellatroLover,
		MellatroAfficionado,
		MellatroExpert,
		MellatroPro,
		MellatroMaster,
		MellatroHeat,
		MellatroFire,
		MellatroInferno
	}
}
