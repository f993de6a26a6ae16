/*
 * Singleton that survives scene loads and holds every saved automaton, read from and written to
 * CASaves.dat in the persistent data folder with BinaryFormatter. The first Awake loads the list,
 * forces hex boards to six neighbours, sets default preferences, and adds three built-in automata
 * whose names are absent. Save names act as keys: SaveCA replaces the entry with the same name,
 * and lookups take the first match. Opening a save passes it to one CAManager that is created once
 * and reused.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

public class DataManager : MonoBehaviour {

    public static DataManager data;

	public GameObject HexCAPrefab;
    public GameObject SquareCAPrefab;
    public GameObject TabMenuPrefab;

    public int defaultNumChunksX;
    public int defaultNumChunksY;

	public bool debugBoard;
	public bool debugStates;
	public bool debugRules;
    public bool debugMenus;

	CAManager manager;

	List<CASave> savedData;


    void Awake() {
        if (data == null) {
            DontDestroyOnLoad(gameObject);
            data = this;
            // Load must run before the checks below, which read savedData. The fixes and built-ins
            // reach the file only on the next Save.
            Load();
            HexSizeCheck();
            EnsureDataIsSetup();
        } else if (data != this)
            Destroy(gameObject);
    }

    void EnsureDataIsSetup() {
        if (!PlayerPrefs.HasKey("LargeBoards")) {
            PlayerPrefs.SetInt("LargeBoards", 0);
        }

        if (!PlayerPrefs.HasKey("UseAutoDraw")) {
            PlayerPrefs.SetInt("UseAutoDraw", 0);
        }

        if (!NameInUse("Game Of Life")) {
            savedData.Add(CreateGOL());
        }

        if (!NameInUse("Brians Brain")) {
            savedData.Add(CreateBriansBrain());
        }

        if (!NameInUse("Wire World")) {
            savedData.Add(CreateWireWorld());
        }
    }

    void HexSizeCheck() {
        for (int i = 0; i < savedData.Count; i++) {
            if (savedData[i].boardProperties.isHex)
                savedData[i].boardProperties.neighborHoodSize = 6;
        }
    }

    void Load() {
		if (File.Exists(Application.persistentDataPath + "/CASaves.dat")) {
			BinaryFormatter bf = new BinaryFormatter();
            // Set before Deserialize so every type named in the file passes through
            // SaveDataBinder.
            bf.Binder = new SaveDataBinder();
            // A corrupt file throws here; the stream is closed all the same.
            FileStream file = File.Open(Application.persistentDataPath + "/CASaves.dat", FileMode.Open);
            try {
                savedData = (List<CASave>)bf.Deserialize(file);
            } finally {
                file.Close();
            }
		} else {
			savedData = new List<CASave>();
		}
	}

    /// <summary>
    /// File.Create replaces the file, so the whole list is rewritten on each call.
    /// </summary>
    void Save() {
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create (Application.persistentDataPath + "/CASaves.dat");

        Debug.Log(Application.persistentDataPath + "/CASaves.dat");
        
		bf.Serialize(file, savedData);
		file.Close();
	}

	public string[] GetLoadableNames() {
		string[] names = new string[savedData.Count];
		for (int i = 0; i < savedData.Count; i++)
			names[i] = savedData [i].saveName;
		return names;
	}

	public string[] GetLoadableProperties() {
		string[] properties = new string[savedData.Count];
		for (int i = 0; i < savedData.Count; i++) {
			BoardProperties boardProperties = savedData[i].boardProperties;
			// Example output for a 12-by-20 square board: "Square\n12x20".
			properties[i] = string.Format("{0}\n{1}x{2}", boardProperties.isHex ? "Hexagonal" : "Square", boardProperties.startBoard.GetLength(0), boardProperties.startBoard.GetLength(1));
		}
		return properties;
	}

	public void LoadCA(int index) {
		// Indices follow savedData order, the same order GetLoadableNames lists.
		OpenCA (savedData [index]);
	}

	public void OpenCA(CASave toOpen) {
		if (manager == null) {
			manager = new CAManager ();
		} else {
			// A reused manager has its brush reset to state 0 before the new automaton is set up.
			manager.BrushIndex = 0;
		}
		manager.SetupCA (toOpen);
	}

	public void SaveCA(CASave toSave) {

		if (NameInUse (toSave.saveName)) { // overwrite pre-existing version
			savedData [IndexOf (toSave.saveName)] = toSave;
		} else { // new save name
			savedData.Add (toSave);
		}

		Save ();
	}

	public void DeleteSave(int i) {
		savedData.RemoveAt (i);
		Save ();
	}

	public bool NameInUse(string name) {
		// Creating the list here lets name checks run even before Load has assigned it.
		if (savedData == null)
			savedData = new List<CASave>();
		for (int i = 0; i < savedData.Count; i++)
			if (savedData[i].saveName == name)
				return true;
		return false;
	}

	int IndexOf(string name) {
		for (int i = 0; i < savedData.Count; i++)
			if (savedData[i].saveName == name)
				return i;
		return -1;
	}

	public void ChangeName(string oldName, string newName) {
		if (NameInUse(oldName)) {
			// Only the in-memory entry changes; the file keeps the old name until Save runs.
			savedData [IndexOf (oldName)].saveName = newName;
		}
	}

    CASave CreateGOL() {
        CASave save = new CASave("Game Of Life", 3, 5, false);
        // Replaces the default "Empty" state, so Off is state 0 and On is state 1.
        save.states[0] = CreateState(Color.grey, "Off");
        save.states.Add(CreateState(Color.green, "On"));
        save.rules = new List<RuleSave>();
        List<ConditionSave> conditions = new List<ConditionSave>();
        // Off becomes On when exactly 3 neighbours are On.
        conditions.Add(CreateCondition(1, 0, 3));
        save.rules.Add(CreateRule(0, 1, conditions));

        conditions = new List<ConditionSave>();
        // On becomes Off based on two conditions: the count of On neighbours is not 2, and it is
        // not 3.
        conditions.Add(CreateCondition(1, 1, 2));
        conditions.Add(CreateCondition(1, 1, 3));
        save.rules.Add(CreateRule(1, 0, conditions));

        return save;
    }

    CASave CreateBriansBrain() {
        CASave save = new CASave("Brians Brain", 3, 5, false);
        save.states[0] = CreateState(Color.grey, "Off");
        save.states.Add(CreateState(new Color(0.5f, 0, 0), "Fading"));
        save.states.Add(CreateState(new Color(1.0f, 0, 0), "On"));
        save.rules = new List<RuleSave>();
        List<ConditionSave> conditions = new List<ConditionSave>();
        conditions.Add(CreateCondition(2, 0, 2));
        save.rules.Add(CreateRule(0, 2, conditions));

        conditions = new List<ConditionSave>();
        // Empty condition lists always pass, so On fades and Fading turns off every step, whatever
        // logic value is set.
        save.rules.Add(CreateRule(2, 1, conditions, 1));
        save.rules.Add(CreateRule(1, 0, conditions, 1));

        return save;
    }

    CASave CreateWireWorld() {
        CASave save = new CASave("Wire World", 3, 5, false);
        // Keeps "Empty" as state 0, making head 1, tail 2 and wire 3.
        save.states.Add(CreateState(new Color(0, 0, 1), "Electron Head"));
        save.states.Add(CreateState(new Color(1.0f, 0, 0), "Electron Tail"));
        save.states.Add(CreateState(new Color(1.0f, 1.0f, 0), "Wire"));
        save.rules = new List<RuleSave>();
        List<ConditionSave> conditions = new List<ConditionSave>();

        // Both unconditional rules share one empty list instance.
        save.rules.Add(CreateRule(1, 2, conditions, 1));
        save.rules.Add(CreateRule(2, 3, conditions, 1));

        conditions = new List<ConditionSave>();
        conditions.Add(CreateCondition(1, 0, 1));
        conditions.Add(CreateCondition(1, 0, 2));
        // Wire becomes a head when 1 or 2 neighbours are heads; logic 1 joins the two conditions
        // with OR.
        save.rules.Add(CreateRule(3, 1, conditions, 1));


        return save;
    }

    StateSave CreateState(Color C, string name) {
        return new StateSave { r = C.r, g = C.g, b = C.b, name = name };
    }

    RuleSave CreateRule(int start, int end, List<ConditionSave> conditions, int logic) {
        RuleSave save = CreateRule(start, end, conditions);
        save.logic = logic;
        return save;
    }

    RuleSave CreateRule(int start, int end, List<ConditionSave> conditions) {
        return new RuleSave { start = start, end = end, conditions = conditions };
    }

    ConditionSave CreateCondition(int state, int operation, int quantity) {
        return new ConditionSave { state = state, operation = operation, quantity = quantity };
    }

    // limits what the save file may instantiate to the program's own save types
    class SaveDataBinder : SerializationBinder {
        /// <summary>
        /// Rejects any name that does not resolve or is not allowed. The exception escapes Load
        /// uncaught.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName) {
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type in save file: " + typeName);
            return type;
        }

        /// <summary>
        /// Recurses through array element types and List&lt;T&gt; arguments. int[,] reduces to int,
        /// and List&lt;CASave&gt; reduces to a type in this assembly; anything else is refused.
        /// </summary>
        static bool IsAllowed(System.Type type) {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsPrimitive || type == typeof(string))
                return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsAllowed(type.GetGenericArguments()[0]);
            return type.Assembly == typeof(CASave).Assembly;
        }
    }
}
