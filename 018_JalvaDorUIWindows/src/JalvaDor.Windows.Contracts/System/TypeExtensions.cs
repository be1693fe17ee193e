using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeHelpers
{
	public static readonly Type NullableType = typeof(Nullable<>);

	public static readonly Type ObjectType = typeof(object);
	public static readonly Type ValueTypeType = typeof(ValueType);
	public static readonly Type EnumType = typeof(Enum);

	public static readonly Type VoidType = typeof(void);

	public static readonly Assembly declaringAssembly = typeof(TypeHelpers).Assembly;

	public static bool IsNullableType(Type type)
	{
		return type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == NullableType;
	}

	public static Type GetInnermostElementType(Type type)
	{
		while (type.HasElementType)
			type = type.GetElementType();

		return type;
	}

	public static Type UnwrapElementType(Type type)
	{
		if (type.HasElementType && !type.IsArray)
			type = type.GetElementType();

		return type;
	}

	public static Stack<IndexPair> GetRankStack(Type type)
	{
		Stack<IndexPair> bookmarks = new Stack<IndexPair>();

		Type realType = type;
		for (; ; )
		{
			if (realType.IsArray)
				bookmarks.Push(new IndexPair { Primary = 1, Secondary = realType.GetArrayRank() });
			else if (realType.IsByRef)
				bookmarks.Push(new IndexPair { Primary = 0 });
			else if (realType.IsPointer)
				bookmarks.Push(new IndexPair { Primary = 2 });
			else break;

			realType = realType.GetElementType();
		}

		return bookmarks;
	}

	public static Stack<IndexPair> ParseRankSuffixes(string name)
	{
		string realName = name;

		Stack<IndexPair> bookmarks = new Stack<IndexPair>();

		for (; ; )
		{
			if (realName.EndsWith("&", StringComparison.Ordinal))
			{
				bookmarks.Push(new IndexPair { Primary = 0 });
				realName = realName.Substring(0, realName.Length - 1);
			}

			else if (realName.EndsWith("*", StringComparison.Ordinal))
			{
				bookmarks.Push(new IndexPair { Primary = 2 });
				realName = realName.Substring(0, realName.Length - 1);
			}
			else if (realName.EndsWith("[]", StringComparison.Ordinal))
			{
				bookmarks.Push(new IndexPair { Primary = 1, Secondary = 1 });
				realName = realName.Substring(0, realName.Length - 2);
			}
			else if (realName.EndsWith("]", StringComparison.Ordinal))
			{
				int rank = 1;

				int commaOpenBracketIndex = -1;
				for (int i = realName.Length - 2; i >= 0; i--)
				{
					switch (realName[i])
					{
						case '[':
						{
							commaOpenBracketIndex = i;
							i = -1;
							break;
						}

						case ',':
							rank++;
							break;

						default:
							throw new InvalidOperationException(ResourceStrings.GetString(1711082406));
					}
				}

				if (commaOpenBracketIndex < 0)
					throw new InvalidOperationException(ResourceStrings.GetString(1711082420));

				realName = realName.Substring(0, commaOpenBracketIndex);
				bookmarks.Push(new IndexPair { Primary = 1, Secondary = rank });
			}
			else break;
		}

		return bookmarks;
	}

	public static Type ApplyRankSuffixes(Type type, Stack<IndexPair> bookmarks)
	{
		Type realType = type;

		while (bookmarks.Count > 0)
		{
			IndexPair bookmark = bookmarks.Pop();

			switch (bookmark.Primary)
			{
				case 1:
				{
					if (bookmark.Secondary == 1)
						realType = realType.MakeArrayType();
					else realType = realType.MakeArrayType(bookmark.Secondary);

					break;
				}

				case 0:
				{
					realType = realType.MakeByRefType();
					break;
				}

				case 2:
				{
					realType = realType.MakePointerType();
					break;
				}
			}
		}

		return realType;
	}

	private static class TypeCodeMap
	{
		public static readonly Dictionary<Type, int> typeCodes = new Dictionary<Type, int>
		{
			{ typeof(object),  16 },
			{ typeof(byte),    1  },
			{ typeof(sbyte),   6  },
			{ typeof(short),   22 },
			{ typeof(int),     23 },
			{ typeof(long),    26 },
			{ typeof(ushort),  7  },
			{ typeof(uint),    12 },
			{ typeof(ulong),   14 },
			{ typeof(nint),    13 },
			{ typeof(nuint),   24 },
			{ typeof(float),   25 },
			{ typeof(double),  17 },
			{ typeof(bool),    21 },
			{ typeof(char),    10 },
			{ typeof(string),  0  }
		};
	}

	public static int GetTypeCode(Type type)
	{
		if (TypeCodeMap.typeCodes.TryGetValue(type, out var nativeNumber))
			return nativeNumber;

		if (type.IsArray)
			return 2;

		if (type.IsValueType)
		{
			if (type.IsSubclassOf(EnumType))
				return 19;

			else if (IsNullableType(type))
				return 9;

			return 18;
		}

		return 8;
	}
}
