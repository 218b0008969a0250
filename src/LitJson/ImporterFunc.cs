using System;

namespace LitJson
{
	/// <summary>
	/// 数据导入的委托
	/// </summary>
	internal delegate Object ImporterFunc(Object input);

	/// <summary>
	/// 带泛型的数据导入的委托
	/// </summary>
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
