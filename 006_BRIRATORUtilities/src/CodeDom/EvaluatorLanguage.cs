namespace BRIRATOR.Utilities.CodeDom
{
	/// <summary>
	/// Language an Evaluator expression is written in.
	/// </summary>
	public enum EvaluatorLanguage
	{
		CSharp,
		VBNet
	}
}
