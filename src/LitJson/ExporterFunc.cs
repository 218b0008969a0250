namespace LitJson
{
	/// <summary>
	/// 数据导出委托
	/// </summary>
	internal delegate void ExporterFunc(object obj, JsonWriter writer);

	/// <summary>
	/// 带泛型的数据导出委托
	/// </summary>
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
