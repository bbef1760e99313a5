// Stand-in for the Android platform (Mono.Android), written for the console host: resources, assets and layout inflation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace Android.Content.Res
{
	// The ids of the app's Resource class (Resource.Layout, Resource.Id, ...), both ways.
	internal sealed class ResourceTable
	{
		static readonly Dictionary<Type, ResourceTable> tables = new Dictionary<Type, ResourceTable>();
		readonly Dictionary<(string Kind, string Name), int> ids = new Dictionary<(string, string), int>();
		readonly Dictionary<(string Kind, int Id), string> names = new Dictionary<(string, int), string>();
		int nextId = 0x7f7f0000;

		ResourceTable(Type resourceClass)
		{
			foreach (Type kind in resourceClass?.GetNestedTypes() ?? Type.EmptyTypes)
			{
				foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					Add(kind.Name.ToLowerInvariant(), field.Name, (int)field.GetValue(null));
			}
		}

		// The Resource class in the assembly of the context's type, or of one of its base types.
		internal static ResourceTable For(Type contextType)
		{
			lock (tables)
			{
				if (!tables.TryGetValue(contextType, out ResourceTable table))
				{
					Type found = null;
					for (Type t = contextType; t != null && found == null; t = t.BaseType)
					{
						found = TypesOf(t.Assembly).Where(r => r.Name == "Resource" && !r.IsNested && r.GetNestedTypes().Length > 0)
							.OrderBy(r => r.Namespace == t.Namespace ? 0 : 1)
							.FirstOrDefault();
					}
					tables[contextType] = table = new ResourceTable(found);
				}
				return table;
			}
		}

		static IEnumerable<Type> TypesOf(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		void Add(string kind, string name, int id)
		{
			ids[(kind, name)] = id;
			names[(kind, id)] = name;
		}

		internal int Find(string kind, string name) => ids.TryGetValue(((kind ?? "").ToLowerInvariant(), name ?? ""), out int id) ? id : 0;

		internal string NameOf(string kind, int id)
		{
			lock (this)
			{
				return names.TryGetValue((kind, id), out string name) ? name : null;
			}
		}

		// A layout may name an id that Resource.Id lacks; it gets a new id, as aapt would give it.
		internal int IdFor(string name)
		{
			lock (this)
			{
				int id = Find("id", name);
				if (id == 0)
					Add("id", name, id = nextId++);
				return id;
			}
		}
	}

	// The resource files copied beside the build: Resources/layout, values, drawable.
	internal static class ResourceFiles
	{
		static Dictionary<string, object> values;
		internal static string PathOf(string folder, string file) => System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", folder, file);

		// Strings are string; string arrays are string[].
		internal static object Value(string name)
		{
			lock (typeof(ResourceFiles))
			{
				values ??= LoadValues();
			}
			return values.TryGetValue(name, out object value) ? value : null;
		}

		static Dictionary<string, object> LoadValues()
		{
			var found = new Dictionary<string, object>();
			string folder = System.IO.Path.GetDirectoryName(PathOf("values", "x"));
			if (!Directory.Exists(folder))
				return found;
			var arrays = new List<(string Name, string[] Items)>();
			foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
			{
				foreach (XElement e in XDocument.Load(file).Root.Elements())
				{
					string name = (string)e.Attribute("name");
					if (e.Name.LocalName == "string")
						found["string/" + name] = Unescape(e.Value);
					else if (e.Name.LocalName == "string-array")
						arrays.Add((name, e.Elements("item").Select(i => Unescape(i.Value)).ToArray()));
				}
			}
			foreach (var array in arrays)
				found["array/" + array.Name] = array.Items.Select(i => i.StartsWith("@string/") && found.TryGetValue(i.Substring(1), out object s) ? (string)s : i).ToArray();
			return found;
		}

		static string Unescape(string text)
		{
			text = text.Trim();
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
				text = text.Substring(1, text.Length - 2);
			var result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length)
				{
					c = text[++i];
					result.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}
	}

	public class Resources
	{
		internal Resources(Type contextType)
		{
			Table = ResourceTable.For(contextType);
		}

		internal ResourceTable Table { get; }
		/// <summary>
		/// Fixed metrics for one screen size and density, unlike Android, which reports the
		/// device's own display.
		/// </summary>
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 2.75f };

		// name may also be "type/name" or "package:type/name".
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			name ??= "";
			int colon = name.IndexOf(':');
			if (colon >= 0)
				name = name.Substring(colon + 1);
			int slash = name.IndexOf('/');
			if (slash >= 0)
			{
				defType = name.Substring(0, slash);
				name = name.Substring(slash + 1);
			}
			return Table.Find(defType, name);
		}

		public string GetString(int id) => (string)Lookup("string", id);
		public string[] GetStringArray(int id) => (string[])((string[])Lookup("array", id)).Clone();

		object Lookup(string kind, int id)
		{
			string name = Table.NameOf(kind, id);
			return (name == null ? null : ResourceFiles.Value(kind + "/" + name) as object)
				?? throw new NotFoundException($"{(kind == "array" ? "String array" : "String")} resource ID #0x{id:x}");
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}

	public class AssetManager
	{
		internal AssetManager()
		{
		}

		static string Root => System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

		public string[] List(string path)
		{
			string folder = System.IO.Path.Combine(Root, path ?? "");
			return Directory.Exists(folder)
				? Directory.EnumerateFileSystemEntries(folder).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray()
				: new string[0];
		}

		public Stream Open(string path) => File.OpenRead(System.IO.Path.Combine(Root, path));
	}
}

namespace Android.Views
{
	public class LayoutInflater
	{
		const string AndroidNs = "{http://schemas.android.com/apk/res/android}";

		static readonly Dictionary<string, ConstructorInfo> viewTypes = typeof(View).Assembly.GetTypes()
			.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null)
			.ToDictionary(t => t.Name, t => t.GetConstructor(new[] { typeof(Context) }));

		readonly Context context;

		internal LayoutInflater(Context context)
		{
			this.context = context;
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			string name = context.Table.NameOf("layout", resource);
			string path = name == null ? null : ResourceFiles.PathOf("layout", name + ".xml");
			if (path == null || !File.Exists(path))
				throw new Resources.NotFoundException($"Layout resource ID #0x{resource:x}" + (path == null ? "" : " (" + path + ")"));
			View view = Create(XDocument.Load(path).Root, root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		View Create(XElement element, ViewGroup parent)
		{
			string tag = element.Name.LocalName.Split('.').Last();
			bool hasChildren = element.Elements().Any();
			// A tag with no matching view class here becomes a FrameLayout or a plain View, unlike
			// Android, where inflating an unknown class throws.
			View view = viewTypes.TryGetValue(tag, out ConstructorInfo ctor)
				? (View)ctor.Invoke(new object[] { context })
				: hasChildren ? new FrameLayout(context) : new View(context);

			string Attr(string attribute) => (string)element.Attribute(AndroidNs + attribute);

			string id = Attr("id");
			if (id != null)
				view.Id = context.Table.IdFor(id.Substring(id.IndexOf('/') + 1));
			view.Tag = Attr("tag");
			switch (Attr("visibility"))
			{
				case "invisible":
					view.InitVisibility(ViewStates.Invisible);
					break;
				case "gone":
					view.InitVisibility(ViewStates.Gone);
					break;
			}
			if (view is TextView text && Attr("text") is string value)
			{
				text.Text = value.StartsWith("@string/")
					? (string)ResourceFiles.Value(value.Substring(1)) ?? throw new Resources.NotFoundException("String resource " + value)
					: value;
			}
			if (view is RadioButton radio)
				radio.Checked = Attr("checked") == "true";
			if (view is LinearLayout linear)
				linear.Orientation = Attr("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
			if (view is ImageView image && Attr("src") is string src && src.StartsWith("@drawable/"))
				image.Drawable = context.GetDrawable(context.Resources.GetIdentifier(src.Substring(1), null, null));
			if (parent != null)
			{
				ViewGroup.LayoutParams p = parent.Adopt(new ViewGroup.LayoutParams(Size(Attr("layout_width")), Size(Attr("layout_height"))));
				if (p is ViewGroup.MarginLayoutParams margins)
				{
					int all = Size(Attr("layout_margin"), 0);
					margins.LeftMargin = Size(Attr("layout_marginLeft") ?? Attr("layout_marginStart"), all);
					margins.TopMargin = Size(Attr("layout_marginTop"), all);
					margins.RightMargin = Size(Attr("layout_marginRight") ?? Attr("layout_marginEnd"), all);
					margins.BottomMargin = Size(Attr("layout_marginBottom"), all);
				}
				view.LayoutParameters = p;
			}
			if (view is ViewGroup group)
			{
				foreach (XElement child in element.Elements())
					group.AddView(Create(child, group));
			}
			return view;
		}

		int Size(string value, int otherwise = ViewGroup.LayoutParams.WrapContent)
		{
			switch (value)
			{
				case null:
					return otherwise;
				case "match_parent":
				case "fill_parent":
					return ViewGroup.LayoutParams.MatchParent;
				case "wrap_content":
					return ViewGroup.LayoutParams.WrapContent;
			}
			string number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			if (!float.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float amount))
				return otherwise;
			return value.EndsWith("px") ? (int)amount : (int)(amount * context.Resources.DisplayMetrics.Density + 0.5f);
		}
	}
}
