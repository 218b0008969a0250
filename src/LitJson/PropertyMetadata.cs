using System.Reflection;
using System;

namespace LitJson
{
	/// <summary>
	/// json中的参数结构，类对象的变量类型和对应的类型
	/// </summary>
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		/// <summary>
		/// IsField tells whether Info is a field or a property.
		/// </summary>
		public bool       IsField;
		public Type       Type;
	}
}
