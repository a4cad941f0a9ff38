namespace GameCore
{
	public sealed partial class TrackEventKey { public override void Evaluate(float time) { throw new System.NotImplementedException(); } public override bool IsDue(float time) { throw new System.NotImplementedException(); } }
	public sealed partial class CueEvent { public override void Evaluate(float time) { throw new System.NotImplementedException(); } public override bool IsDue(float time) { throw new System.NotImplementedException(); } }
}
