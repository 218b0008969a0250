namespace LitJson
{
	/// <summary>
	/// 一种封装类，便于使用IJsonWrapper
	/// 文件解析封装工厂
	/// </summary>
	public delegate IJsonWrapper WrapperFactory();
}
