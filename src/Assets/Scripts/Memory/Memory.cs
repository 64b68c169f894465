/*
 * Holds the game's variables in one static table and persists it to Memory.rom under the
 * persistent data path, loading it on first use. Entries are stored with their type name, so
 * strings, ints, floats and bools reload as the same types. Setters keep side lists: "%" and "#"
 * keys for later clearing, and "music_" and "$achPersist_" keys for the configuration snapshot.
 * Keys starting with "$ach" notify AchievmentManager. While LockState is active, Flush writes the
 * snapshot instead of the live table. Save slots are copies of the main file plus a ".meta" file
 * holding set, chapter and active objects.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Memory {

	#region Constants
	/// <summary>
	/// Both separators are padded with a space on each side, so an entry reads "key : value :
	/// System.String" and entries are joined by " ; ".
	/// </summary>
	const string PARAMETERS_SEPERATOR = ";";
	const string KEY_VALUE_SEPERATOR = ":";
	private const string DIALOG_LOCALS = "localDialogVariables";
	private const string SCENE_LOCALS = "localSceneVariables";
	private const string CONFIG = "configVariable";
	private const string MUSIC_UNLOCKS = "musicUnlocks";
	private const string ACH_PERSIST = "achPersist";
	#endregion

	/// <summary>
	/// memoryHashtable is the live table; restoreHashtable holds the copy taken by LockState.
	/// </summary>
	static Hashtable memoryHashtable = new Hashtable();
	static Hashtable restoreHashtable = new Hashtable();

	/// <summary>
	/// Set by every setter and by the default-taking getters when they add a key; Flush writes only
	/// when this is set or forced.
	/// </summary>
	static bool hashTableChanged = false;
	static StringBuilder serializedOutput = new StringBuilder(0);
	static StringBuilder serializedInput = new StringBuilder(0);

	/// <summary>
	/// True between LockState and Restore or UnlockState; while true, Serialize writes
	/// restoreHashtable.
	/// </summary>
	static bool shouldRestore = false;
	public static bool ShouldRestore {
		get {return shouldRestore;}
		private set {}
	}

	#region File Input and Output
	/// <summary>
	/// The main file: Save copies it into Saves and Load copies a save over it.
	/// </summary>
	static readonly string fileName = Application.persistentDataPath+"/Memory" + ".rom";

	static Configuration config;
	/// <summary>
	/// Filled by SaveFiles from ".meta" files and keyed by save name without extension; entries are
	/// replaced but not removed here.
	/// </summary>
	public static Dictionary<string, SaveDisplayInfo> saveInfo = new Dictionary<string, SaveDisplayInfo>();

	/// <summary>
	/// Runs before any Memory member is first used, after the static field initializers, so
	/// fileName is already set when LoadMemory reads it.
	/// </summary>
	static Memory() {
		LoadMemory();
	}

	/// <summary>
	/// Parsed contents of a ".meta" file; date is the file's creation time, and activeObjects stays
	/// null when the file holds only set and chapter.
	/// </summary>
	public class SaveDisplayInfo {
		public string set;
		public string chapter;
		public DateTime date;

		public List<string> activeObjects;

		#region ToString
		public override string ToString() {
			return "Set: " + set + ", Chapter: " + chapter + ", DateTime: " + date.ToString(); 
		}
		#endregion
	}
	
	#region Configuration Save and Load
	/// <summary>
	/// Settings captured by SaveConfiguration and written back by RestoreConfiguration;
	/// virtualController pairs with the "virtualCursor" key.
	/// </summary>
	public struct Configuration {
		public float musicVolume;
		public float sfxVolume;
		public float textSpeed;
		public bool textAdvance;
		public float virtualController;
		public int launchCount;
		public float flipGUI;
		public float runInBackground;
		public string fullGameUnlock;
		public string musicUnlocks;
		public string achPersist;
		public string language;
		public bool changedLanguage;
	}
	
	/// <summary>
	/// The one-argument getters give 0, false or empty for unset keys, and their casts throw if a
	/// key holds a different type.
	/// </summary>
	public static void SaveConfiguration() {
		config.musicVolume = AudioManager.Instance.musicVolume;
		config.sfxVolume = AudioManager.Instance.sfxVolume;
		config.textSpeed = Typewriter.textSpeed;
		config.textAdvance = Typewriter.textAdvance;
		config.virtualController = GetFloat("virtualCursor");
		config.launchCount = GetInt("launch_count");
		config.flipGUI = GetFloat("flipGUI");
		config.runInBackground = GetFloat("runInBackground");
		config.fullGameUnlock = GetString("$FULL_GAME_UNLOCK");
		config.musicUnlocks = GetString(MUSIC_UNLOCKS);
		config.achPersist = GetString(ACH_PERSIST);
		config.language = GetString("language");
		config.changedLanguage = GetBool("changedLanguage");
	}
	
	/// <summary>
	/// The string fields stay null until SaveConfiguration has run, so the Split calls below need
	/// it to have been called first.
	/// </summary>
	public static void RestoreConfiguration() {
		AudioManager.Instance.musicVolume = config.musicVolume;
		AudioManager.Instance.sfxVolume = config.sfxVolume;
		
		Typewriter.textSpeed = config.textSpeed;
		Typewriter.textAdvance = config.textAdvance;
		
		SetInt("launch_count", config.launchCount);
		SetFloat("virtualCursor", config.virtualController);
		SetFloat("flipGUI", config.flipGUI);
		SetFloat("runInBackground", config.runInBackground);
		SetString("$FULL_GAME_UNLOCK", config.fullGameUnlock);
		
		// Both lists are emptied before the loops below rebuild them, because SetInt on "music_"
		// keys and SetString on "$achPersist_" keys with "true" append those keys again. Example:
		// a saved ",music_a" splits into "" and "music_a", and only "music_a" matches the prefix
		// and is listed again.
		SetString(MUSIC_UNLOCKS, string.Empty);
		SetString("language", config.language);
		SetString(ACH_PERSIST, string.Empty);
		SetBool("changedLanguage", config.changedLanguage);
		// Writes each achievement's cached value, stats and achieved flag back; those caches come
		// from its last SetValues call.
		AchievmentManager.Instance.RestoreAchievementValues();

		string[] data = config.musicUnlocks.Split(',');
		foreach (string key in data) {
			SetInt(key, 1);
		}
		
		string[] achPersistData = config.achPersist.Split(',');
		foreach (string key in achPersistData) {
			SetString(key, "true");
		}

		SetString("$makingDemoSaves", "false");
		
		// Demo builds force isBeta off, so "$demo" set to true always comes with "$beta" set to
		// false.
		if (SceneManager.Instance.isDemo) {
			SceneManager.Instance.isBeta = false;
			SetString("$demo", "true");
		}
		else {
			SetString("$demo", "false");
		}
		
		if (SceneManager.Instance.isBeta) {
			SetString("$beta", "true");
		}
		else {
			SetString("$beta", "false");
		}
	}
	#endregion

	/// <summary>
	/// Copies every current entry into the snapshot; a second call while locked only logs a warning
	/// and keeps the first snapshot.
	/// </summary>
	public static void LockState() {
		if (!shouldRestore) {
			restoreHashtable.Clear();
			foreach (DictionaryEntry d in memoryHashtable) {
				restoreHashtable.Add(d.Key, d.Value);
			}
			shouldRestore = true;
		}
		else {
			Debug.LogWarning("Quinn Says: Memory already locked! Unlock before trying to lock again!");
		}
	}
	
	/// <summary>
	/// Drops the lock without putting the snapshot back, so changes made since LockState stay.
	/// </summary>
	public static void UnlockState() {
		shouldRestore = false;
	}
		
	/// <summary>
	/// Replaces the live table with the snapshot and clears the lock; without a lock it only logs a
	/// warning.
	/// </summary>
	public static void Restore() {
		if (shouldRestore) {
			shouldRestore = false;
			memoryHashtable.Clear();
			
			foreach (DictionaryEntry d in restoreHashtable) {
				memoryHashtable.Add(d.Key, d.Value);
			}
		}
		else {
			Debug.LogWarning("Quinn Says: Memory not locked! Lock before trying to restore!");
		}
	}
	
	#region Memory Loading
	/// <summary>
	/// Leaves the table untouched when the file is missing; otherwise decodes the text, strips the
	/// "SOBSCURED" marker that Flush appends, and adds every entry. The reader is closed even if
	/// decoding or parsing throws.
	/// </summary>
	static void LoadMemory(System.Action callback = null) {
		StreamReader r = null;
		if (File.Exists(fileName)){
			r = new StreamReader(fileName);
			try {
				serializedInput = Sobscure.Decrypt(new StringBuilder(r.ReadToEnd()));
				serializedInput.Replace("SOBSCURED", string.Empty);
				Deserialize(callback);
			}
			finally {
				r.Close();
			}
		}
	}
	#endregion
	
	#region HasKey
	public static bool HasKey(string key) {
		return memoryHashtable.ContainsKey(key);
	}
	#endregion
	
	#region Clear Locals
	static void ClearLocals() {
		ClearSceneLocals();
		ClearDialogLocals();
	}
	
	public static void ClearSceneLocals() {
		// Keys are listed with a leading comma, such as ",%door,%lamp", so Split gives "", "%door"
		// and "%lamp"; removing the absent empty key does nothing, and then the list is reset.
		if (GetString(SCENE_LOCALS) != string.Empty) {
			string[] values = GetString(SCENE_LOCALS).Split(',');
			foreach (string key in values) {
				DeleteKey(key);
			}
			SetString(SCENE_LOCALS, string.Empty);
		}
	}
	
	public static void ClearDialogLocals() {
		// Same steps as ClearSceneLocals, for keys containing "#".
		if (GetString(DIALOG_LOCALS) != string.Empty) {
			string[] values = GetString(DIALOG_LOCALS).Split(',');
			foreach (string key in values) {
				DeleteKey(key);
			}
			SetString(DIALOG_LOCALS, string.Empty);
		}
	}
	#endregion
	
	#region String Set
	/// <summary>
	/// Sets the value of the preference identified by key
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public static void SetString(string key, string value, bool force = false) {
		// The value is stored before the checks below, so CheckAchievement reads the new value
		// through SetValues.
		if(!memoryHashtable.ContainsKey(key))
			memoryHashtable.Add(key, value);
		else
			memoryHashtable[key] = value;
		
		// With force while locked, the value also goes into the snapshot, so it survives Restore
		// and is what Flush writes.
		if (force && shouldRestore) {
			if(!restoreHashtable.ContainsKey(key))
				restoreHashtable.Add(key, value);
			else
				restoreHashtable[key] = value;
		}
		
		// "$achPersist_" keys also start with "$ach" and reach CheckAchievement, which ignores
		// keys it has not registered.
		if (key.StartsWith("$ach")) {
			AchievmentManager.Instance.CheckAchievement(key);
		}
		
		hashTableChanged = true;
		
		// Each call with such a key appends it again, so a key can appear several times in the
		// list.
		if (key.Contains("%")) {
			SetString(SCENE_LOCALS, GetString(SCENE_LOCALS)+","+key);
		}
		
		if (key.Contains("#")) {
			SetString(DIALOG_LOCALS, GetString(DIALOG_LOCALS)+","+key);
		}
		
		// Adds the key when it becomes "true" and removes it when it becomes anything else.
		// Example: with ",$achPersist_a,$achPersist_b", setting $achPersist_a to "false" turns the
		// padded ",$achPersist_a,$achPersist_b," into ",$achPersist_b,", and TrimEnd gives
		// ",$achPersist_b". The trailing comma lets the last entry match. The list key itself
		// lacks the prefix, so these nested calls don't come back here.
		if (key.StartsWith("$achPersist_")) {
			if (!(GetString(ACH_PERSIST)+",").Contains(","+key+",")) {
				if (value == "true") {
					SetString(ACH_PERSIST, GetString(ACH_PERSIST)+","+key);
				}
			}
			else if (value != "true") {
				SetString(ACH_PERSIST, (GetString(ACH_PERSIST)+",").Replace(","+key+",", ",").TrimEnd(','));
			}
		}
	}
	#endregion
	
	#region Int Set
	/// <summary>
	/// Sets the value of the preference identified by key
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public static void SetInt(string key, int value) {
		// Stores a boxed int, so GetString still works on this key but GetFloat or GetBool on it
		// throw.
		if(!memoryHashtable.ContainsKey(key))
			memoryHashtable.Add(key, value);
		else
			memoryHashtable[key] = value;
		
		hashTableChanged = true;
		
		if (key.Contains("%")) {
			SetString(SCENE_LOCALS, GetString(SCENE_LOCALS)+","+key);
		}
		
		if (key.Contains("#")) {
			SetString(DIALOG_LOCALS, GetString(DIALOG_LOCALS)+","+key);
		}
		
		// Unlike scene and dialog keys, a music key is listed only once because of the
		// padded-comma check.
		if (key.StartsWith("music_") && !(GetString(MUSIC_UNLOCKS)+",").Contains(","+key+",")) {
			SetString(MUSIC_UNLOCKS, GetString(MUSIC_UNLOCKS)+","+key);
		}
	}
	#endregion
	
	#region Float Set
	/// <summary>
	/// Sets the value of the preference identified by key
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public static void SetFloat(string key, float value) {
		// The float and bool setters keep no side lists and trigger no achievement check.
		if(!memoryHashtable.ContainsKey(key))
			memoryHashtable.Add(key, value);
		else
			memoryHashtable[key] = value;
		
		hashTableChanged = true;
	}
	#endregion
	
	#region Bool Set
	/// <summary>
	/// Sets the value of the preference identified by key
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public static void SetBool(string key, bool value) {
		if(!memoryHashtable.ContainsKey(key))
			memoryHashtable.Add(key, value);
		else
			memoryHashtable[key] = value;
		
		hashTableChanged = true;
	}
	#endregion
	
	#region Get
	/// <summary>
	/// Gets the value corresponding to key.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="key">Key.</param>
	public static string GetString(string key) {
		// Any stored type comes back through ToString; a missing key gives an empty string and is
		// not added.
		return memoryHashtable.ContainsKey(key) ? memoryHashtable[key].ToString() : string.Empty;
	}
	
	public static string GetString(string key, string defaultValue) {
		// The default-taking overloads add the default and mark the table changed, so the key is
		// written on the next Flush.
		if (memoryHashtable.ContainsKey(key)) {
			return memoryHashtable[key].ToString();
		}
		else {
			memoryHashtable.Add(key, defaultValue);
			hashTableChanged = true;
			return defaultValue;
		}
	}
	
	public static int GetInt(string key) {
		// Casts the stored object directly, so a key holding the string "5" throws
		// InvalidCastException instead of converting; a missing key gives 0.
		return memoryHashtable.ContainsKey(key) ? (int)memoryHashtable[key] : 0;
	}
	
	public static int GetInt(string key, int defaultValue) {
		if (memoryHashtable.ContainsKey(key)) {
			return (int)memoryHashtable[key];
		}
		else {
			memoryHashtable.Add(key, defaultValue);
			hashTableChanged = true;
			return defaultValue;
		}
	}
	
	public static float GetFloat(string key) {
		return memoryHashtable.ContainsKey(key) ? (float)memoryHashtable[key] : 0;
	}
	
	public static float GetFloat(string key, float defaultValue) {
		if (memoryHashtable.ContainsKey(key)) {
			return (float)memoryHashtable[key];
		}
		else {
			memoryHashtable.Add(key, defaultValue);
			hashTableChanged = true;
			return defaultValue;
		}
	}
	
	public static bool GetBool(string key) {
		return memoryHashtable.ContainsKey(key) ? (bool)memoryHashtable[key] : false;
	}
	
	public static bool GetBool(string key, bool defaultValue) {
		if (memoryHashtable.ContainsKey(key)) {
			return (bool)memoryHashtable[key];
		}
		else {
			memoryHashtable.Add(key, defaultValue);
			hashTableChanged = true;
			return defaultValue;
		}
	}
	#endregion
	
	#region Deleting
	/// <summary>
	/// Removes the key from hashtable.
	/// </summary>
	/// <param name="key">Key.</param>
	public static void DeleteKey(string key) {
		// Neither deletion sets hashTableChanged, so Flush writes the change only together with
		// other changes or when forced.
		memoryHashtable.Remove(key);
	}
	
	/// <summary>
	/// Removes all keys from hashtable.
	/// </summary>
	public static void DeleteAll() {
		memoryHashtable.Clear();
	}
	#endregion

	/// <summary>
	/// Lists save names from newest to oldest by creation time. ".rom" files give the returned
	/// names, ".meta" files refresh saveInfo, and numSaveGames is set to the count of names.
	/// </summary>
	public static string[] SaveFiles() {
		if (!Directory.Exists(Application.persistentDataPath+"/Saves")) {
			return new string[0];
		}

		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath+"/Saves");
		FileInfo[] info = dir.GetFiles().OrderByDescending(x => x.CreationTime).ToArray();

		List<string> names = new List<string>();

		for (int i = 0; i < info.Length; i++) {
			string s = info[i].Name;
			if (s.Contains(".rom")) {
				s = s.Replace(".rom", string.Empty);
				names.Add(s);
			}
			else if (s.Contains(".meta")) {
				if (File.Exists(info[i].FullName)) {
					StreamReader r = new StreamReader(info[i].FullName);
					// The meta text splits on commas into set, chapter, then active object names,
					// with empty names skipped. Example: "2,3,door,lamp" gives set "2", chapter
					// "3" and the objects door and lamp.
					string[] annotation = Sobscure.Decrypt(new StringBuilder(r.ReadToEnd())).ToString().Split(',');

					s = s.Replace(".meta", string.Empty);
					SaveDisplayInfo save = new SaveDisplayInfo();

					save.date = info[i].CreationTime;
					save.set = annotation[0];
					save.chapter = annotation.Length > 1 ? annotation[1] : string.Empty;

					if (annotation.Length > 2) {
						save.activeObjects = new List<string>();
						for (int j = 2; j < annotation.Length; j++) {
							if (annotation[j] != string.Empty) {
								save.activeObjects.Add(annotation[j]);
							}
						}
					}

					if (saveInfo.ContainsKey(s)) {
						saveInfo[s] = save;
					}
					else {
						saveInfo.Add(s, save);
					}

					r.Close();
				}
			}
		}

		SetInt("numSaveGames", names.Count());
		return names.ToArray();
	}

	/// <summary>
	/// Counts ".rom" files as SaveFiles does, without reading meta files, and stores the count in
	/// numSaveGames; the count is 0 when Saves doesn't exist.
	/// </summary>
	public static int UpdateSaveLength() {
		if (!Directory.Exists(Application.persistentDataPath+"/Saves")) {
			SetInt("numSaveGames", 0);
			return 0;
		}
		
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath+"/Saves");
		FileInfo[] info = dir.GetFiles().OrderByDescending(x => x.CreationTime).ToArray();
		
		int count = 0;
		
		for (int i = 0; i < info.Length; i++) {
			string s = info[i].Name;
			if (s.Contains(".rom")) {
				s = s.Replace(".rom", string.Empty);
				count++;
			}
		}
		
		SetInt("numSaveGames", count);
		return count;
	}
	
	public static bool HasSave(string saveFileString) {
		string toSave = Application.persistentDataPath+"/Saves/" + saveFileString + ".rom";
		return File.Exists(toSave);
	}
	
	/// <summary>
	/// Has no yield before yield break, so all the work runs on the first MoveNext. Flush comes
	/// first so the copied main file holds the current state.
	/// </summary>
	public static System.Collections.IEnumerator Save(string saveFileString) {
		Flush();
		if (!Directory.Exists(Application.persistentDataPath+"/Saves")) {
			Directory.CreateDirectory(Application.persistentDataPath+"/Saves");
		}
		string toSave = Application.persistentDataPath+"/Saves/"+ saveFileString + ".rom";
		// File.Copy without overwrite throws when the target exists, so any old file is deleted
		// first.
		if (File.Exists(toSave)) {
			File.Delete(toSave);
		}

		File.Copy(fileName, toSave);

		toSave = Application.persistentDataPath+"/Saves/"+ saveFileString + ".meta";
		if (File.Exists(toSave)) {
			File.Delete(toSave);
		}

		string sceneObjs = SceneManager.Instance.GetActiveObjectString();
		// Writes "currentSet,$chapter" and adds ",objects" only when the scene reports any,
		// matching the layout SaveFiles parses.
		StringBuilder saveTitle = new StringBuilder(GetString("currentSet") + "," + GetString("$chapter") + (sceneObjs == string.Empty ? string.Empty : ("," + sceneObjs)));

		File.WriteAllText(toSave, Sobscure.Encrypt(saveTitle).ToString());

		yield break;
	}
	
	/// <summary>
	/// Clears the table before copying the save over the main file and reloading, because
	/// Deserialize adds keys with Add. If neither path exists, nothing changes.
	/// </summary>
	public static void Load(string saveFileString, System.Action callback = null) {
		string toLoad = Application.persistentDataPath+"/Saves/"+ saveFileString + ".rom";
		if (File.Exists(toLoad)) {
			memoryHashtable.Clear();

			File.Delete(fileName);
			File.Copy(toLoad, fileName);
			
			LoadMemory(callback);
		}
		else {
			// Tries the same name with a backslash before it.
			toLoad = Application.persistentDataPath+"/Saves\\"+ saveFileString + ".rom";
			if (File.Exists(toLoad)) {
				memoryHashtable.Clear();
				
				File.Delete(fileName);
				File.Copy(toLoad, fileName);
				
				LoadMemory(callback);
			}
		}
	}
	
	/// <summary>
	/// Writes each TextAsset under Resources/BakedSaves to Saves as name.rom, replacing any file of
	/// that name. No ".meta" is written, so SaveFiles lists these saves without saveInfo entries.
	/// </summary>
	public static void CopyBakedSavesToPersistentPath() {
		TextAsset[] saveFiles = Resources.LoadAll<TextAsset>("BakedSaves");
		
		if (!Directory.Exists(Application.persistentDataPath+"/Saves")) {
			Directory.CreateDirectory(Application.persistentDataPath+"/Saves");
		}
		
		foreach (TextAsset save in saveFiles) {
			string toSave = Application.persistentDataPath+"/Saves/"+ save.name + ".rom";
			if (File.Exists(toSave)) {
				File.Delete(toSave);
			}
			
			File.WriteAllText(toSave, save.text);
		}
	}
	
	public static void ClearSaves() {
		// Deletes every listed save and its meta, then the main file; LoadMemory then finds no
		// file, so the table stays empty.
		string[] saves = SaveFiles();
		
		foreach (string file in saves) {
			Delete(file);
		}
		
		if (File.Exists(fileName)) {
			File.Delete(fileName);
			memoryHashtable.Clear();
			LoadMemory();
		}
	}
	
	/// <summary>
	/// Empties only the in-memory table; the file keeps its contents until the next Flush writes.
	/// </summary>
	public static void ClearProgress() {
		DeleteAll();
	}
	
	/// <summary>
	/// Deletes only the file; the table keeps its contents.
	/// </summary>
	public static void ClearMemory() {
		if (File.Exists(fileName)) {
			File.Delete(fileName);
		}
	}
	
	public static void Delete(string saveFileString) {
		string toDelete = Application.persistentDataPath+"/Saves/" + saveFileString + ".rom";
		if (File.Exists(toDelete)) {
			File.Delete(toDelete);
		}

		toDelete = Application.persistentDataPath+"/Saves/"+ saveFileString + ".meta";
		if (File.Exists(toDelete)) {
			File.Delete(toDelete);
		}
	}
	#endregion
	
	#region Flush
	public static void Flush(bool force = false) {
		// Serializes, appends the marker that LoadMemory strips after decoding, and replaces the
		// file through File.CreateText; serializedOutput is then reset for the next call.
		if(hashTableChanged || force){
			Serialize();
			StreamWriter w=null;
			w = File.CreateText(fileName);
			if (w==null){
				Debug.LogWarning("PlayerPrefs::Flush() opening file for writing failed: " + fileName);
			}

			serializedOutput.Append("SOBSCURED");
			w.Write(Sobscure.Encrypt(serializedOutput));
			w.Close();
			serializedOutput = new StringBuilder(0);
		}
	}
	#endregion
	
	#region Serialize
	/// <summary>
	/// Writes the snapshot while locked. Example: key "$chapter" holding the string "2" gives
	/// "$chapter : 2 : System.String". GetType names like this are what GetTypeValue matches on
	/// reload. Entries with empty keys or null values are left out.
	/// </summary>
	static void Serialize() {
		IDictionaryEnumerator n;
		if (shouldRestore) {
			n = restoreHashtable.GetEnumerator();
		}
		else {
			n = memoryHashtable.GetEnumerator();
		}
		StringBuilder outputBuilder = new StringBuilder();
		while(n.MoveNext()){
			if(outputBuilder.Length!=0){
				outputBuilder.Append(" "+PARAMETERS_SEPERATOR+" ");
			}
			if(n.Key.ToString()!= string.Empty && n.Value!=null){
				outputBuilder.Append(EscapeNonSeperators(n.Key.ToString())+" "+KEY_VALUE_SEPERATOR+" "+EscapeNonSeperators(n.Value.ToString())+" "+KEY_VALUE_SEPERATOR+" "+n.Value.GetType());
			}
		}
		serializedOutput = outputBuilder;
	}
	#endregion
	
	#region Deserialize
	static void Deserialize(System.Action callback = null) {
		// Pieces with fewer than three parts, such as the single empty string from empty input,
		// are skipped, and extra parts are ignored after a warning. Add throws on a key already
		// present, so the table must not hold any key from the file.
		string[] parameters = serializedInput.ToString().Split(new string[] {" "+PARAMETERS_SEPERATOR+" "}, StringSplitOptions.None);
		foreach (string keyValueString in parameters) {
			string[] parameterContent = keyValueString.Split(new string[] {" "+KEY_VALUE_SEPERATOR+" "}, StringSplitOptions.None);
			if (parameterContent.Length >= 3) {
				memoryHashtable.Add(
					DeEscapeNonSeperators(parameterContent[0]),
					GetTypeValue(parameterContent[2], DeEscapeNonSeperators(parameterContent[1]))
				);
			}
			if (parameterContent.Length > 3) {
				Debug.LogWarning("PlayerPrefs::Deserialize() parameterContent has " + parameterContent.Length + " elements");
			}
		}
		
		//check for evidence that the game has been unlocked before, if so, set it as unlocked
		if (PlayerPrefs.GetString("UNLOCK") == "true") {
			SetString("$FULL_GAME_UNLOCK", "true");
		}

		if (callback != null) {
			callback();
		}
	}
	
	static string EscapeNonSeperators (String inputToEscape){
		// Prefixes each ":" and ";" with a backslash, so the padded separators can't appear inside
		// a key or value. Example: "a : b" becomes "a \: b", which no longer contains " : ";
		// DeEscapeNonSeperators takes the backslashes out again.
		inputToEscape = inputToEscape.Replace(Memory.KEY_VALUE_SEPERATOR, "\\"+Memory.KEY_VALUE_SEPERATOR);
		inputToEscape = inputToEscape.Replace(Memory.PARAMETERS_SEPERATOR, "\\"+Memory.PARAMETERS_SEPERATOR);
		return inputToEscape;
	}
	
	static string DeEscapeNonSeperators (String inputToDeEscape){
		inputToDeEscape = inputToDeEscape.Replace("\\"+Memory.KEY_VALUE_SEPERATOR, Memory.KEY_VALUE_SEPERATOR);
		inputToDeEscape = inputToDeEscape.Replace("\\"+Memory.PARAMETERS_SEPERATOR, Memory.PARAMETERS_SEPERATOR);
		return inputToDeEscape;
	}
	
	/// <summary>
	/// Rebuilds a value from the type name Serialize wrote. Convert throws on text that doesn't
	/// parse, and any other type name logs an error and yields null.
	/// </summary>
	public static object GetTypeValue(string typeName, string value){
		if (typeName == "System.String") { 
			return value.ToString(); 
		}
		if (typeName == "System.Int32") { 
			return System.Convert.ToInt32(value);
		}
		if (typeName == "System.Boolean") { 
			return System.Convert.ToBoolean(value);
		}
		if (typeName == "System.Single") { 
			return System.Convert.ToSingle(value); 
		}
		Debug.LogError("Unsupported type: " + typeName);
		return null;
	}
	#endregion
}
