namespace LitJson
{
	/// <summary>
	/// json结构中判断条件
	/// </summary>
	internal enum Condition
	{
		InArray  = 0,
		InObject = 1,
		/// <summary>
		/// Numbering continues implicitly: NotAProperty 2, Property 3, Value 4.
		/// </summary>
		NotAProperty,
		Property,
		Value
	}
}
