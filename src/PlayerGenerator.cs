using UnityEngine;

internal sealed class PlayerGenerator : MonoBehaviour
{
	static PlayerGenerator instance;

	//массив префабов игроков
	[SerializeField]GameObject[] playerPrefabsArray;

	//сгенерирован ли игрок?
	bool isGenerated = false;

	//получить доступ к одиночному обьекту PlayerGenerator
	internal static PlayerGenerator Instance
	{
		get
		{
			if (instance != null) return instance;
			// Reuses a generator already in the scene; a new empty one has no prefab array
			// assigned, so it spawns no player.
			instance = FindObjectOfType(typeof(PlayerGenerator)) as PlayerGenerator;
			if (instance != null) return instance;
			var go = new GameObject("PlayerGenerator");
			instance = go.AddComponent<PlayerGenerator>();
			
			return instance;
		}
	}

	internal GameObject[] PlayerPrefabsArray
	{
		get { return playerPrefabsArray; }
		set { playerPrefabsArray = value; }
	}

	internal bool IsGenerated
	{
		get { return isGenerated; }
		set { isGenerated = value; }
	}

	/// <summary>
	/// Spawning runs in Awake, so IsGenerated is already true before any other object's Start reads
	/// it.
	/// </summary>
	void Awake()
	{
		if (PlayerPrefabsArray != null && PlayerPrefabsArray.Length > 0)
			GeneratePlayer();
	}

	//функция генерирует игрока из массива в игровом мире
	void GeneratePlayer()
	{
		// PlayerPrefs.GetInt returns 0 when the key has never been saved, so the first prefab is
		// chosen by default; a saved value outside the array bounds throws on the next line.
		var playerArrayNum = PlayerPrefs.GetInt("PlayerArrayNum"); //игрок получает номер из заранее определенного значения
		var player = PlayerPrefabsArray[playerArrayNum];
		var playerTagObject = Instantiate(player, Position(), Quaternion.identity) as GameObject; //генерирую обьект игрока на карте
		playerTagObject.GetComponent<PlayerControls>().enabled = true; //включаю скрипт закрепленный за этим обьектом
		IsGenerated = true;
	}

	Vector3 Position()
	{
		//позиция стартового места генерации игрока на плоскости
		Vector3 playerStartPosition = new Vector3(0.0f, 0.0f, 7.0f);

		return playerStartPosition;
	}	
}
