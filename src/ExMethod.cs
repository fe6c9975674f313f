/*
 * Extension helpers for Unity vectors, arrays, lists, hashtables and dictionaries: direction and
 * distance math, collection copies and number conversions, keyed callbacks, reflection-based deep
 * cloning, recursive transform walks and delayed coroutines. Most methods stand alone. exDeepClone
 * hands its work to the recursive CloneProcedure, which descends into arrays and fields and stops
 * at Unity objects. ExMethodeBB unwraps path-connection wrappers into their data and copies action
 * tables through each entry's own clone method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public static class ExMethode {
	/// ///////////// Vector3 ////////////
	#region Vector3
	public static Vector3 setY(this Vector3 vec,float y){
		// Vector3 is a struct passed by value, so only this copy changes; callers must use the
		// returned vector.
		vec.y = y;
		return vec;
	}
	public static Vector3 Yto0(this Vector3 vec){
		vec.y = 0;
		return vec;
	}
	public static Vector3 Zto0(this Vector3 vec){
		vec.z = 0;
		return vec;
	}
	public static Vector3 Direction(this Vector3 localPosition,Vector3 targetPosition){
		return (targetPosition - localPosition).normalized;
	}
	public static Vector3 DirectionYto0(this Vector3 localPosition,Vector3 targetPosition){
		// Drops height before normalizing, so the result is a horizontal unit vector; from the
		// origin to (3,5,4) it gives (0.6,0,0.8).
		return (targetPosition - localPosition).Yto0().normalized;
	}
	public static Vector3 DirectionWithVal(this Vector3 localPosition,Vector3 targetPosition){
		return (targetPosition - localPosition);
	}
	public static float sqrDistanct(this Vector3 localPos,Vector3 targetpos){
		return (targetpos - localPos).sqrMagnitude;
	}
	public static bool InRange(this Vector3 local,Vector3 target,float range){
		// Compares squared lengths to avoid a square root; range 3 tests sqrMagnitude <= 9, so the
		// boundary counts as inside.
		return ((target - local).sqrMagnitude <= range*range);
	}
	#endregion
	#region normal
	public static bool _contain(this int[] cur, int val){
		foreach(var a  in cur){
			if(a == val){
				return true;
			}
		}
		return false;
	}

	public static List<T> CloneArray<T>(this List<T> source){
		List<T> b = new List<T>(source);
		return b;
	}
	public static T[] CloneArray<T>(this T[] source){
		T[] b = new T[source.Length];
		for(int i = 0 ; i< source.Length;i++){
			b[i] = source[i];
		}
		return b;
	}

	public static int[] ConvertArrayListToArrayInt(this ArrayList array){
		int[] newarray = new int[array.Count]; 
		for(int i = 0 ;i<array.Count;i++){
			// Each element must be a boxed double; a boxed int fails the unbox with
			// InvalidCastException, and fractions truncate toward zero (2.7 becomes 2).
			newarray[i] = (int)(double)array[i];
		}
		return newarray;
	}
	public static void ForEach_<T>(this IEnumerable<T> source, Action <T> action){
		// A null sequence is logged in the editor and skipped without calling action.
		if (source == null) {
			DebugX.Log("foreach null");
			return;
		}
		foreach( T element in source ) {
			action.Invoke(element);
		}
	}
	public static void ForEach_<T>(this IEnumerable<T> source, Action<T,int> action){
		
		if (source == null) {
			DebugX.Log("foreach null");
			return;
		}
		int count = 0;
		foreach( T element in source ) {
			// The second argument is the zero-based position of the element.
			action.Invoke(element,count++);
		}
	}

	public static void ContainKeyDo(this Hashtable hash,string s, Action<Hashtable,string> action){
		if (hash.ContainsKey(s)) {
			action(hash,s);
		}
	}
	public static void ContainKeyDo(this Hashtable hash,string s, Action<Hashtable,string> IF_action, Action<Hashtable,string> ELSE_action){
		
		if (hash.ContainsKey(s)) {
			IF_action(hash,s);
		}else{
			ELSE_action(hash,s);
		}
	}


	public static void ContainKeyDo<Tkey,Tval>(this Dictionary<Tkey,Tval> dic,Tkey key ,Action<Dictionary<Tkey,Tval>,Tkey> act){
		if(dic.ContainsKey(key)){
			act(dic,key);
		}
	}

	#region dataConverter
	public static int ToInt32_(this string s){
		return Convert.ToInt32(s);
	}
	public static int[] ToInt32_(this string[] s){
		int[] x = new int[s.Length];
		for(int i = 0 ;i<s.Length;i++){
			// Empty entries become -1; any other text goes to Convert.ToInt32, which throws on
			// non-numeric input.
			if(s[i] != string.Empty){
				x[i] = Convert.ToInt32(s[i]);
				continue;
			}
			x[i] = -1;
		}
		return x;
	}
	public static int[] ToInt32_(this double[] s){
		int[] x = new int[s.Length];
		for(int i = 0 ;i<s.Length;i++){
			x[i] = (int)s[i];
		}
		return x;
	}
	public static float[] ToFloat_(this string[] s){
		float[] x = new float[s.Length];
		for(int i = 0 ;i<s.Length;i++){
			// One unparsable entry discards the whole result and returns null rather than a
			// partial array.
			if(!float.TryParse(s[i],out x[i])){
				return null;
			}
		}
		return x;
	}
	public static double[] ToDouble_(this ArrayList array){
		double[] newarray = new double[array.Count]; 
		for(int i = 0 ;i<array.Count;i++){
			newarray[i] = (double)array[i];
		}
		return newarray;
	}
	public static int[] ToInt_(this ArrayList array){
		int[] newarray = new int[array.Count]; 
		for(int i = 0 ;i<array.Count;i++){
			// Boxed ints are taken directly; anything else is unboxed as double and truncated.
			if(array[i].GetType() == typeof(int)){
				newarray[i] = (int)array[i];
				continue;
			}else{
				newarray[i] = (int)(double)array[i]; 
			}
		}
		return newarray;
	}
	#endregion
	#region ConvertVal
	public static int findFirstIndex(this int[] arr,int value){
		for(int i = 0;i<arr.Length;i++){
			if(arr[i] == value){
				return i;
			}
		}
		// -1 signals that value is absent.
		return -1;
	}

	public static T exCloneSerialize<T>(this T source)
	{
		// Checks the declared type T, so this throws even when source is null.
		if (!typeof(T).IsSerializable)
		{
			throw new ArgumentException("The type must be serializable.", "source");
		}

		// Don't serialize a null object, simply return the default for that object
		if (object.ReferenceEquals(source, null))
		{
			return default(T);
		}

		// Round-trips through memory: serialize, rewind to the start, then deserialize a separate
		// object graph.
		IFormatter formatter = new BinaryFormatter();
		Stream stream = new MemoryStream();
		using (stream)
		{
			formatter.Serialize(stream, source);
			stream.Seek(0, SeekOrigin.Begin);
			return (T)formatter.Deserialize(stream);
		}
	}

	public static T exDeepClone<T>(this T obj)
	{
		// Check the null object
		if (obj == null)
		{
			// Unlike exCloneSerialize, a null argument throws here instead of returning default.
			throw new ArgumentNullException("Object is null");
		}

		// Execute the procedure of cloning 
		return (T)CloneProcedure(obj);
	}

	private static object CloneProcedure(object obj)
	{
		// Check the null object
		if (obj == null)
		{
			return null;
		}

		// Get the type of object
		Type type = obj.GetType();

		// Check value type or string type
		if (type.IsPrimitive || type.IsEnum || type == typeof(String))
		{
			return obj;
		}
		// Check array type
		else if (type.IsArray)
		{
			// The element type is read from the array type itself, so inner array types of jagged
			// arrays are kept; the second lookup below is only a fallback.
			Type elementType = type.GetElementType();
			var array = obj as Array;
			if (elementType == null) {
				elementType = Types.GetType(obj.ToString().Replace("[]", string.Empty),"UnityEngine");
			}
			// Builds a new array of the same element type and length, cloning each element
			// recursively.
			Array copied = Array.CreateInstance(elementType, array.Length);
			// Deep copy for each element
			for (int i = 0; i < array.Length; i++)
			{
				copied.SetValue(CloneProcedure(array.GetValue(i)), i);
			}
			return copied;
		}
		// Check object type
		else if (type.IsClass || type.IsValueType)
		{
			// Avoid loop reference of object
			if (obj is UnityEngine.Object)
			{
				// Unity objects are shared by reference in the copy, not duplicated.
				return obj;
			}
			// Activator.CreateInstance needs a parameterless constructor; a class without one
			// makes this throw.
			object copied = Activator.CreateInstance(obj.GetType());
			FieldInfo[] fields = type.GetFields(BindingFlags.Public |
				BindingFlags.NonPublic | BindingFlags.Instance);
			// Deep copy for each field
			foreach (FieldInfo field in fields)
			{
				object fieldValue = field.GetValue(obj);
				// Avoid setting null value
				if (fieldValue != null)
				{
					field.SetValue(copied, CloneProcedure(fieldValue));
				}
			}
			return copied;
		}
		else
		{
			throw new ArgumentException("The object is unknown type");
		}
	}

	public static Vector3[] toVecterArray(this Transform[] tr){
		Vector3[] a = new Vector3[tr.Length];
		for(int i =0 ;i<tr.Length;i++){
			// Collects world positions, in the same order as the transforms.
			a[i] = tr[i].position;
		}
		return a;
	}

	/// <summary>
	/// Returns true when every entry equals bl; an empty array gives true.
	/// </summary>
	public static bool CheckAll(this bool[] ts,bool bl){
		foreach(var a in ts){
			if(a != bl){
				return false;
			}
		}
		return true;
	}
	#endregion

	#region getChildren
	/// <summary>
	/// Walks depth-first, adding each child before its own descendants and leaving out the root;
	/// root with A (child A1) and B yields A, A1, B.
	/// </summary>
	public static List<Transform> GetAllTransforms(this Transform inTransform)
	{		
		List<Transform> outTransform = new List<Transform>();
		
		foreach (Transform item in inTransform)
		{
			if (item != null) outTransform.Add(item);
			outTransform.AddRange(GetAllTransforms(item));
		}
		
		return outTransform;
	}
	#endregion


	#region number
	public static bool isBelow(this CollisionFlags c){
		// Tests the Below bit alone, so other flags set at the same time do not matter.
		return (c & CollisionFlags.Below) == CollisionFlags.Below;
	}
	public static bool inRange(this int c,int minInclude,int maxInclude){
		// Both bounds are inclusive: 5 is in range 1 to 5, while 6 and 0 are not.
		return c<minInclude ? false: c>maxInclude ? false : true;
	}
	#endregion
	#region existing x Method
	public static void RemoveAll<K, V>(this IDictionary<K, V> dict, Func<K, V, bool> match) {
		// Keys are copied to an array first, so removing entries does not disturb the sequence
		// being enumerated.
		foreach (var key in dict.Keys.ToArray().Where(key => match(key, dict[key]))) {
			dict.Remove(key);
		}
	}
	#endregion

	#region delay Routine method
	public static void StartCoroutineDelay(this MonoBehaviour mono, float delay, IEnumerator routine) {
		// Runs on mono, so stopping or disabling that behaviour stops the wait and the routine
		// with it.
		mono.StartCoroutine(delayRoutine(delay, routine));
	}
	static IEnumerator delayRoutine(float delay, IEnumerator routine) {
		yield return new WaitForSeconds(delay);
		// Yielding an IEnumerator runs it as a nested coroutine until it completes.
		yield return routine;
	}
	#endregion

	#endregion
}
public static class ExMethodeBB {
	#region BB method
	#region aiNode
	public static List<aiPathEdge> listEdge(this List<aiPathConnect.Edges> EdgeData) {
		List<aiPathEdge> returnEdge = new List<aiPathEdge>();
		// Unwraps each wrapper's data in list order.
		EdgeData.ForEach(ed => {
			returnEdge.Add(ed.data);
		});

		return returnEdge;
	}
	public static List<aiPathNode> listNode(this List<aiPathConnect.Nodes> NodeData) {
		List<aiPathNode> returnNode = new List<aiPathNode>();
		NodeData.ForEach(no => {
			returnNode.Add(no.data);
		});

		return returnNode;
	}
	public static void removeEdgeData(this List<aiPathConnect.Edges> connectEdgeData, List<aiPathEdge> RemoveEdge) {
		RemoveEdge.ForEach(removeEd => {
			// Removes every wrapper whose data matches a given edge by ==, including duplicates.
			connectEdgeData.RemoveAll(coned => coned.data == removeEd);
		});
	}
	public static bool haveDir(this List<aiPathConnect.Nodes> connectNodeData, int dir) {
		bool res = false;
		// Scans the whole list even after a match, and returns true if any node has that dir.
		connectNodeData.ForEach(data => {
			if (data.dir == dir) {
				res = true;
			}
		});

		return res;
	}
	#endregion
	// aigent //
	public static Dictionary<string, DataBaseMonster.ActionData> ExCopy(this Dictionary<string, DataBaseMonster.ActionData> data) {
		var dic = new Dictionary<string, DataBaseMonster.ActionData>();
		foreach (var a in data) {
			// Keys are reused, and each value is copied through its own GetDataClone, so edits to
			// the copy's values do not reach data.
			dic.Add(a.Key, a.Value.GetDataClone());
		}
		return dic;
	}

	#endregion
}
