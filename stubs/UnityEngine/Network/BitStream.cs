// Stand-in for the Unity engine: BitStream, the values written or read in OnSerializeNetworkView.
using System.Collections.Generic;

namespace UnityEngine
{
	public class BitStream
	{
		internal bool writing;
		internal readonly List<object> values = new List<object>();
		int read;

		internal BitStream(bool writing) { this.writing = writing; }

		public bool isWriting { get { return writing; } }

		public void Serialize(ref bool value) { Pass(ref value); }
		public void Serialize(ref int value) { Pass(ref value); }
		public void Serialize(ref Vector3 value) { Pass(ref value); }
		public void Serialize(ref Quaternion value) { Pass(ref value); }

		void Pass<T>(ref T value)
		{
			// Reading a type other than the one written throws here, unlike Unity.
			if (writing)
				values.Add(value);
			else if (read < values.Count)
				value = (T)values[read++];
		}
	}
}
