/*
 * Reads and writes the Data object graph in protocol buffer format through protobuf-net's
 * TypeModel hooks: a Root holds one GameData, an array of Pack objects and one PackBundle, and
 * each Pack holds an array of Level objects. Each type has a static Write that emits its
 * non-default fields in ascending field number, and a static Read that loops over field headers
 * until the current message ends. The base TypeModel asks GetKeyImpl for a type's key, then passes
 * that key to Serialize or Deserialize, which dispatch to the matching Write or Read. Nested
 * messages are framed by StartSubItem/EndSubItem pairs on both the write and read side.
 */
using Data;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Holds no instance state; every Write and Read is static, and the three overrides at the end are
/// the only entry points the base model uses.
/// </summary>
public sealed class DataBuilder : ProtoBuf.Meta.TypeModel
{
	public DataBuilder()
	{
	}

	/// <summary>
	/// A type's position in this array is its key: GameData 0, Level 1, Pack 2, PackBundle 3, Root
	/// 4. The Serialize and Deserialize switches assume these same numbers, so reordering or
	/// inserting an entry without renumbering them would send an object to the wrong method and
	/// fail at the cast.
	/// </summary>
	private static readonly System.Type[] knownTypes = new System.Type[]{
		typeof(global::Data.GameData),
		typeof(global::Data.Level),
		typeof(global::Data.Pack),
		typeof(global::Data.PackBundle),
		typeof(global::Data.Root)
	};

	private static void Write(global::Data.GameData obj, ProtoBuf.ProtoWriter dest)
	{
		// Only the exact type is accepted; a subclass instance throws, since this method writes
		// just the members declared on GameData.
		if (obj.GetType() != typeof(global::Data.GameData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.GameData), obj.GetType());
		string var;
		// The key goes out as field 100 only when non-null, so a GameData with a null key writes
		// an empty message.
		if((var = obj.key) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var, dest);
		}
	}

	/// <summary>
	/// The loop ends when ReadFieldHeader returns 0, at the end of the stream or of the enclosing
	/// length-delimited sub-message. With a null obj, a new GameData is created on the first field
	/// and registered with NoteObject. With an existing obj, the fields are merged into it.
	/// </summary>
	private static global::Data.GameData Read(global::Data.GameData obj, ProtoBuf.ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 100:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
				string key;
				if((key = source.ReadString()) != null)	{
					obj.key = key;
				}
				break;
			default:
				// Unknown field numbers are skipped rather than rejected, but they still cause the
				// object to be created.
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
				source.SkipField();
				break;
			}
		}
		// A message with no fields at all still yields a new object, never null.
		if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.GameData(), source);
		return obj;
	}

	private static void Write(global::Data.Level obj, ProtoBuf.ProtoWriter dest)
	{
		// Same exact-type check as for GameData; subclasses of Level throw.
		if (obj.GetType() != typeof(global::Data.Level)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.Level), obj.GetType());
		int var;
		// The ints width, height, packIndex and levelIndex are written only when nonzero.
		// isSpecialLevel is written only when true. Strings are written only when non-null, and
		// arrays only when non-null and non-empty.
		if((var = obj.width) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
			// Variant encoding: small positive values take one byte, while a negative value such
			// as -1 takes ten bytes on the wire.
			ProtoBuf.ProtoWriter.WriteInt32(var, dest);
		}
		if((var = obj.height) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32(var, dest);
		}
		string var2;
		if((var2 = obj.answers) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var2, dest);
		}
		string[] vars;
		// Each element gets its own field 4 header, the unpacked repeated form. Null elements are
		// dropped, so {"a", null, "b"} reads back as {"a", "b"}.
		if((vars = obj.words) != null && vars.Length != 0)	{
			for(int i = 0; i < vars.Length; i++) {
				string var3;
				if((var3 = vars[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
					ProtoBuf.ProtoWriter.WriteString(var3, dest);
				}
			}
		}
		char[] vars2;
		// Characters are written unpacked, one field 5 header each, as UInt16 varints; for example
		// 'A' is written as 65. Every element is written, including '\0'.
		if((vars2 = obj.spellings) != null && vars2.Length != 0)	{
			for(int i = 0; i < vars2.Length; i++) {
				ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteUInt16((ushort)vars2[i], dest);
			}
		}
		bool var4;
		if((var4 = obj.isSpecialLevel) != false)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteBoolean(var4, dest);
		}
		// Same rule as words, reusing the vars local, under field 7.
		if((vars = obj.bonus) != null && vars.Length != 0)	{
			for(int i = 0; i < vars.Length; i++) {
				string var3;
				if((var3 = vars[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
					ProtoBuf.ProtoWriter.WriteString(var3, dest);
				}
			}
		}
		if((var2 = obj.visibleanswers) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var2, dest);
		}
		// Same rule again under field 9; field 10 and later fields follow only after this loop.
		if((vars = obj.visiblewords) != null && vars.Length != 0)	{
			for(int i = 0; i < vars.Length; i++) {
				string var3;
				if((var3 = vars[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.String, dest);
					ProtoBuf.ProtoWriter.WriteString(var3, dest);
				}
			}
		}
		if((var = obj.packIndex) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32(var, dest);
		}
		if((var = obj.levelIndex) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32(var, dest);
		}
		if((var2 = obj.key) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var2, dest);
		}
	}

	/// <summary>
	/// Same loop shape as the GameData reader. A field absent from the stream leaves that member as
	/// the object already had it, so values Write skipped as defaults are never assigned here.
	/// </summary>
	private static global::Data.Level Read(global::Data.Level obj, ProtoBuf.ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				obj.width = source.ReadInt32();
				break;
			case 2:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				obj.height = source.ReadInt32();
				break;
			case 3:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				string answers;
				if((answers = source.ReadString()) != null)	{
					obj.answers = answers;
				}
				break;
			case 4:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
					// Repeated strings are gathered while the next header carries the same number,
					// then appended to any existing array. For example, words {"a"} plus stream
					// values "b","c" gives {"a","b","c"}. A later run of field 4, after some other
					// field, appends again instead of replacing.
					var old = obj.words;
					var list = new System.Collections.Generic.List<string>();
					int field = source.FieldNumber;
					do
					{
						list.Add(source.ReadString());
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new string[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.words = old;
					}
					break;
				}
			case 5:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
					var old = obj.spellings;
					var list = new System.Collections.Generic.List<char>();
					// A length-delimited wire type here means the packed form: all values sit
					// inside one sub-message and are read until HasSubValue reports its end.
					// Otherwise each value has its own header, which is the form Write emits.
					if(source.WireType == ProtoBuf.WireType.String)
					{
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
						while (ProtoBuf.ProtoReader.HasSubValue(WireType.Variant, source))
						{
							// The cast back to char undoes the ushort cast in Write, so 65 becomes
							// 'A' again.
							list.Add((char)source.ReadUInt16());
						}
						ProtoBuf.ProtoReader.EndSubItem(token, source);
					}
					else
					{
						int field = source.FieldNumber;
						do
						{
							list.Add((char)source.ReadUInt16());
						} while (source.TryReadFieldHeader(field));
					}
					if(old != null)
					{
						var merged = new char[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.spellings = old;
					}
					break;
				}
			case 6:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				// Only a true value is ever written, so a present field 6 normally sets the flag;
				// its absence leaves the existing value.
				bool isSpecialLevel = source.ReadBoolean();
				obj.isSpecialLevel = isSpecialLevel;
				break;
			case 7:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
					var old = obj.bonus;
					var list = new System.Collections.Generic.List<string>();
					int field = source.FieldNumber;
					do
					{
						list.Add(source.ReadString());
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new string[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.bonus = old;
					}
					break;
				}
			case 8:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				string visibleanswers;
				if((visibleanswers = source.ReadString()) != null)	{
					obj.visibleanswers = visibleanswers;
				}
				break;
			case 9:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
					var old = obj.visiblewords;
					var list = new System.Collections.Generic.List<string>();
					int field = source.FieldNumber;
					do
					{
						list.Add(source.ReadString());
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new string[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.visiblewords = old;
					}
					break;
				}
			case 10:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				obj.packIndex = source.ReadInt32();
				break;
			case 11:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				obj.levelIndex = source.ReadInt32();
				break;
			case 100:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				string key;
				if((key = source.ReadString()) != null)	{
					obj.key = key;
				}
				break;
			default:
				// Unknown numbers, including any outside 1–11 and 100, are skipped.
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
				source.SkipField();
				break;
			}
		}
		if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Level(), source);
		return obj;
	}

	private static void Write(global::Data.Pack obj, ProtoBuf.ProtoWriter dest)
	{
		// Exact-type check as above; subclasses of Pack throw.
		if (obj.GetType() != typeof(global::Data.Pack)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.Pack), obj.GetType());
		string var;
		if((var = obj.name) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var, dest);
		}
		int var2;
		if((var2 = obj.index) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32(var2, dest);
		}
		if((var = obj.desc) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var, dest);
		}
		if((var2 = obj.reward) != 0)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32(var2, dest);
		}
		global::Data.Level[] obj2;
		// Null entries in levels are skipped, so the array can come back shorter than it was
		// written.
		if((obj2 = obj.levels) != null && obj2.Length != 0)	{
			for(int i = 0; i < obj2.Length; i++) {
				global::Data.Level var3;
				if((var3 = obj2[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
					// The String wire type marks a length-delimited nested message. StartSubItem
					// opens that frame and EndSubItem closes it around the nested Write, and each
					// Start needs its End to keep the stream well formed.
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(var3, dest);
					Write((global::Data.Level)var3, dest);
					ProtoBuf.ProtoWriter.EndSubItem(token, dest);
				}
			}
		}
		if((var = obj.key) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var, dest);
		}
	}

	/// <summary>
	/// Reads name, index, desc, reward, levels and key by field number, with the same lazy creation
	/// and skipping of unknown fields as the other readers.
	/// </summary>
	private static global::Data.Pack Read(global::Data.Pack obj, ProtoBuf.ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				string name;
				if((name = source.ReadString()) != null)	{
					obj.name = name;
				}
				break;
			case 2:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				obj.index = source.ReadInt32();
				break;
			case 3:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				string desc;
				if((desc = source.ReadString()) != null)	{
					obj.desc = desc;
				}
				break;
			case 4:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				obj.reward = source.ReadInt32();
				break;
			case 5:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
					// Existing levels are kept, and the newly read ones are appended after them.
					var old = obj.levels;
					var list = new System.Collections.Generic.List<global::Data.Level>();
					int field = source.FieldNumber;
					do
					{
						// Each level is read into a new instance (null target) inside its own
						// sub-item frame. Repeated levels therefore add elements rather than
						// merging into ones already present.
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
						var item = Read((global::Data.Level)null, source);
						ProtoBuf.ProtoReader.EndSubItem(token, source);
						list.Add(item);
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new global::Data.Level[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.levels = old;
					}
					break;
				}
			case 100:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				string key;
				if((key = source.ReadString()) != null)	{
					obj.key = key;
				}
				break;
			default:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
				source.SkipField();
				break;
			}
		}
		if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Pack(), source);
		return obj;
	}

	private static void Write(global::Data.PackBundle obj, ProtoBuf.ProtoWriter dest)
	{
		// Exact-type check as above; subclasses of PackBundle throw.
		if (obj.GetType() != typeof(global::Data.PackBundle)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.PackBundle), obj.GetType());
		string[] vars;
		// bundlenames and bundledesc drop null elements, while bundlecount writes every element.
		// After a round trip the two string arrays can therefore be shorter than bundlecount when
		// they held nulls.
		if((vars = obj.bundlenames) != null && vars.Length != 0)	{
			for(int i = 0; i < vars.Length; i++) {
				string var;
				if((var = vars[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
					ProtoBuf.ProtoWriter.WriteString(var, dest);
				}
			}
		}
		if((vars = obj.bundledesc) != null && vars.Length != 0)	{
			for(int i = 0; i < vars.Length; i++) {
				string var;
				if((var = vars[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
					ProtoBuf.ProtoWriter.WriteString(var, dest);
				}
			}
		}
		int[] vars2;
		if((vars2 = obj.bundlecount) != null && vars2.Length != 0)	{
			for(int i = 0; i < vars2.Length; i++) {
				// Each int gets its own field 3 header, unpacked. Zero elements are still written,
				// since only the array as a whole is checked.
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteInt32(vars2[i], dest);
			}
		}
		string var2;
		if((var2 = obj.key) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString(var2, dest);
		}
	}

	/// <summary>
	/// Fields 1 and 2 collect repeated strings, and field 3 collects ints. All three append to
	/// arrays already on the object.
	/// </summary>
	private static global::Data.PackBundle Read(global::Data.PackBundle obj, ProtoBuf.ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
					var old = obj.bundlenames;
					var list = new System.Collections.Generic.List<string>();
					int field = source.FieldNumber;
					do
					{
						list.Add(source.ReadString());
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new string[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.bundlenames = old;
					}
					break;
				}
			case 2:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
					var old = obj.bundledesc;
					var list = new System.Collections.Generic.List<string>();
					int field = source.FieldNumber;
					do
					{
						list.Add(source.ReadString());
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new string[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.bundledesc = old;
					}
					break;
				}
			case 3:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
					var old = obj.bundlecount;
					var list = new System.Collections.Generic.List<int>();
					// Accepts both the packed form (one length-delimited block) and the unpacked
					// form, as with spellings in Level.
					if(source.WireType == ProtoBuf.WireType.String)
					{
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
						while (ProtoBuf.ProtoReader.HasSubValue(WireType.Variant, source))
						{
							list.Add(source.ReadInt32());
						}
						ProtoBuf.ProtoReader.EndSubItem(token, source);
					}
					else
					{
						int field = source.FieldNumber;
						do
						{
							list.Add(source.ReadInt32());
						} while (source.TryReadFieldHeader(field));
					}
					if(old != null)
					{
						var merged = new int[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.bundlecount = old;
					}
					break;
				}
			case 100:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
				string key;
				if((key = source.ReadString()) != null)	{
					obj.key = key;
				}
				break;
			default:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
				source.SkipField();
				break;
			}
		}
		if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.PackBundle(), source);
		return obj;
	}

	private static void Write(global::Data.Root obj, ProtoBuf.ProtoWriter dest)
	{
		// Root has no key field: gameData (1) and packBundle (3) are single nested messages, and
		// packs (2) is a repeated one.
		if (obj.GetType() != typeof(global::Data.Root)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Data.Root), obj.GetType());
		global::Data.GameData var;
		if((var = obj.gameData) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
			ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(var, dest);
			Write((global::Data.GameData)var, dest);
			ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
		global::Data.Pack[] obj2;
		// Null packs are skipped. Each remaining pack goes through the Pack writer, which recurses
		// into the Level writer inside its own frame.
		if((obj2 = obj.packs) != null && obj2.Length != 0)	{
			for(int i = 0; i < obj2.Length; i++) {
				global::Data.Pack var2;
				if((var2 = obj2[i]) != null)	{
					ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(var2, dest);
					Write((global::Data.Pack)var2, dest);
					ProtoBuf.ProtoWriter.EndSubItem(token, dest);
				}
			}
		}
		global::Data.PackBundle var3;
		if((var3 = obj.packBundle) != null)	{
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
			ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(var3, dest);
			Write((global::Data.PackBundle)var3, dest);
			ProtoBuf.ProtoWriter.EndSubItem(token, dest);
		}
	}

	/// <summary>
	/// Each nested message is read inside a StartSubItem/EndSubItem frame, so the inner reader's
	/// loop stops at the frame boundary rather than at the end of the stream.
	/// </summary>
	private static global::Data.Root Read(global::Data.Root obj, ProtoBuf.ProtoReader source)
	{
		int num;
		while ((num = source.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			case 1:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					var oldVal = obj.gameData;
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
					// Unlike array elements, the existing gameData is passed as the read target.
					// Two field 1 occurrences therefore merge into one object, with a later key
					// replacing an earlier one.
					var newVal = Read((global::Data.GameData)oldVal, source);
					ProtoBuf.ProtoReader.EndSubItem(token, source);
					if(newVal != null)	{
						obj.gameData = newVal;
					}
					break;
				}
			case 2:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					var old = obj.packs;
					var list = new System.Collections.Generic.List<global::Data.Pack>();
					int field = source.FieldNumber;
					do
					{
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
						// A fresh Pack is read for each element, and the new packs are appended to
						// any array already present.
						var item = Read((global::Data.Pack)null, source);
						ProtoBuf.ProtoReader.EndSubItem(token, source);
						list.Add(item);
					} while (source.TryReadFieldHeader(field));
					if(old != null)
					{
						var merged = new global::Data.Pack[old.Length + list.Count];
						old.CopyTo(merged, 0);
						list.CopyTo(merged, old.Length);
						old = merged;
					}
					else
						old = list.ToArray();
					if(old != null)	{
						obj.packs = old;
					}
					break;
				}
			case 3:
				{
					if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
					var oldVal = obj.packBundle;
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(source);
					// packBundle merges the same way gameData does, so its arrays from several
					// field 3 occurrences are concatenated.
					var newVal = Read((global::Data.PackBundle)oldVal, source);
					ProtoBuf.ProtoReader.EndSubItem(token, source);
					if(newVal != null)	{
						obj.packBundle = newVal;
					}
					break;
				}
			default:
				if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
				source.SkipField();
				break;
			}
		}
		if(obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new global::Data.Root(), source);
		return obj;
	}


	protected override int GetKeyImpl(System.Type type)
	{
		// Returns -1 for a type not in knownTypes. That includes subclasses of listed types, since
		// IndexOf compares the exact Type objects.
		return ((System.Collections.IList)global::DataBuilder.knownTypes).IndexOf(type);
	}
	/// <summary>
	/// key comes from GetKeyImpl. An unlisted key matches no case, and nothing is written. A value
	/// whose runtime type does not match its key fails at the cast.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
	{
		switch(key)
		{
		case 0: global::DataBuilder.Write((global::Data.GameData)value, dest); break;
		case 1: global::DataBuilder.Write((global::Data.Level)value, dest); break;
		case 2: global::DataBuilder.Write((global::Data.Pack)value, dest); break;
		case 3: global::DataBuilder.Write((global::Data.PackBundle)value, dest); break;
		case 4: global::DataBuilder.Write((global::Data.Root)value, dest); break;
		}
	}
	/// <summary>
	/// value is the existing object to merge into, or null to create one. Any key outside 0–4
	/// returns null.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
	{
		switch(key)
		{
		case 0: return global::DataBuilder.Read((global::Data.GameData)value, source);
		case 1: return global::DataBuilder.Read((global::Data.Level)value, source);
		case 2: return global::DataBuilder.Read((global::Data.Pack)value, source);
		case 3: return global::DataBuilder.Read((global::Data.PackBundle)value, source);
		case 4: return global::DataBuilder.Read((global::Data.Root)value, source);
		default: return null;
		}
	}
}
