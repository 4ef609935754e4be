// The decoration part of the game scene: the decoration parts that cats play on, and the island deco shop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static Dictionary<string, Type> s_PartClasses;
	// The items whose part class has another name: the items' names and the classes', their states and icons pair them.
	const string PartItems = "BLACKBENCH:Bench BLUEBENCH:Bench BROWNBENCH:Bench REDBENCH:Bench YELLOWBENCH:Bench TIREBLUE:Tire TIREPINK:Tire "
		+ "TIRERED:Tire TIREYELLOW:Tire BALLTOSSGAMEBLUE:BallTossGame BALLTOSSGAMERED:BallTossGame BALLTOSSGAMEWHITE:BallTossGame "
		+ "BALLTOSSGAMEYELLOW:BallTossGame TABLEBROWN:Table TABLEDARKBROWN:Table TABLELIGHTBLUE:Table TABLERED:Table TABLEWHITE:Table "
		+ "TABLEYELLOW:Table FLOWERPINK:Rafflesia FLOWERLIGHTBLUE:Flower FLOWERPURPLE:Flower FLOWERRED:Flower FLOWERWHITE:Flower FLOWERYELLOW:Flower "
		+ "DEPTSPRINGNYANKO:DeptSpring DEPTSPRINGPANDA:DeptSpring DEPTMERRYGOROUND:MerryGoround MERRYGOROUNDCHRISTMAS:MerryGoround "
		+ "CHRISTMASCLOCKTOWER:ClockTower MORTARANDMALLET2:MortarAndMallet FUNASSYITRAMPOLINE2:FunassyiTrampoline FUNASSYIPEAR2:FunassyiPear "
		+ "SNOOPYSNOWMANBLUE:SnowMan2 SNOOPYSNOWMANPINK:SnowMan2 SNOOPYSNOWMANPURPLE:SnowMan2 SNOOPYSPRING:Spring SNOOPYSWING:Balanco "
		+ "FLOWERHOUSE:AppleHouse MUSHROOMHOUSE:DecoHouse MUSHROOMHOUSEAUTUMN:DecoHouse WOODHOUSE:DecoHouse STRAWHOUSE:DecoHouse "
		+ "SWEETSHOUSE:DecoHouse NYANKOMODELHOUSE:DecoHouse HALLOWEENHOUSE:DecoHouse EUROPEANHOUSE:DecoHouse2 BRICKHOUSE:HouseWithChimney "
		+ "NORTHEUROHOUSE1:NorthEuroHouse NORTHEUROPICNICSEAT:Picnicseat MUSHROOM:BigMushroom TRAMPOLINEMUSHROOM:Trampoline "
		+ "HALLOWEENGAZEBO:WeddingGazebo CANDLEGHOST:CampFireDance CINDERELLACASTLE:Castle SWEETSCASTLE:Castle ICECASTLE:SnowCastle2 "
		+ "REDLEAVESPOND:BigPond REDLEAVESSWING:Balanco EASTERSTAGE:Stage EASTEREGGARCH:Woodgate FLOWERARCH:Woodgate BALLOONARCH:Woodgate "
		+ "CHRISTMASWREATHARCH:Woodgate SCHOOLPIPECHAIRBACK:SchoolChairBack WEDDINGCHAIRBACK:SchoolChairBack";
	// How many entries, seats and routes a part's blank prefab gets: two, or as many as its places ("Part:count"), or as one field's
	// indices reach ("Part.field:count").
	const string PartCounts = "Rickhaw:3 HouseWithWindow:5 HouseWithWindow2:3 JapaneseCastle:4 JapaneseCastle2:4 FrenchShop:5 HouseWithRide:4 TallHouse:4"
		+ " EatOnBench.Dangos:3 Balanco.cords:4 Balanco.cordAnchorOffsets:4 BalancoDouble.cords:4 BalancoDouble.cordAnchorOffsets:4"
		+ " JungleGym:8 JungleGym.m_Walks:1 JungleGym.m_SitParams:6 JungleGym.m_Sleeps:1"
		// The ski lift's stops: the cat boards at stop 10 and leaves the lift at 16, 0 to 7 (CharacterState_Decoparts_Ski), the lift's end at 8;
		// the ski's wears (changeClothes' Index 0 to 2) and a run's points: where it lands, one skied, where it ends.
		+ " Turret2:7 VictoryStand:5 Canvas:3 Ski.liftPoints:17 Ski:3"
		// The ice rink's entries, three by each side (IceRink.GotoEntryPos), their exits, and its four walking entries (WalkEntryPos).
		+ " IceRink.m_EntryPoints:12 IceRink.m_ExitPoints:12 IceRink.m_WalkEntryPoints:4";
	static string s_Part;
	// The parts made of moving pieces that they find among their children: "Part:path/Piece*count".
	// "Part:path/Piece*count(child,child)".
	const string PartPieces = "CoffeeCup:Cups/Cup*4(back,back2,front,front2,star,stand) MerryGoround:MerryGoroundHorse*4 "
		+ "RockingReindeer:RockingReindeerManager Seesaw:SeesawBoard(grip1,grip2,seat1,seat2,cushion1,cushion2) TrainMini:Trains/Train*3 "
		+ "HalloweenCoffin:GhostAnimation/CoffinGhost Stage:micstand*2 FunassyiStage:micstand*2 IceStage:micstand*2 Balanco:sit BalancoDouble:sit";
	static readonly SceneBuilder s_Pieces = new SceneBuilder();
	// The values of a part's prefab that its class leaves at zero or None: a trampoline's fall, spring, push and squash; a slide's
	// users at a time; what a cat does at each entry or seat, by the names the code reads.
	const string Bounce = "param1=-40,param2=-400,param3=40,param4=-2,param5=0.3,param6=-0.5";
	// A stage's performers dance and its singers sing; a spring's sprites play their clip; a bell's animations play theirs (and "pre_"
	// before it); a table's food plays its eating clip.
	const string Performs = "performances.firstActions.anime=Dance,performances.loopActions.anime=Dance,performances.lastActions.anime=Dance,"
		+ "performances.singerFirstActions.anime=Sing,performances.singerLoopActions.anime=Sing,performances.singerLastActions.anime=Sing";
	const string PartValues = "Trampoline:" + Bounce + " PuddingTrampoline:" + Bounce + " FunassyiTrampoline:" + Bounce
		+ " Stage:" + Performs + " FunassyiStage:" + Performs + " IceStage:" + Performs + ",performances.wipeoutFirstActions.anime=Tumble,"
		+ "performances.wipeoutLoopActions.anime=Tumble,performances.wipeoutLastActions.anime=Tumble"
		+ " DeptSpring:m_FrontAnimation.defaultAnimation=Spring,m_BackAnimation.defaultAnimation=Spring Joyanokane:animations.clip=Bell"
		+ " EatBesideTable:m_Foods.EatAnimNames=Eat0/Eat1/Eat2/Eat3"
		// A swing goes some 40 degrees out, its force changing its speed in a step by less than the exit's speed (exitAngularSpeed), so
		// that it comes to rest; a cat flies off it at a cat's jump speed (CharacterStateBase.DEFAULT_JUMP_SPEED).
		+ " Balanco:BalancoView.sitObjectDefs.spriteNames=Sit0/Sit1," + Swing + ",flySpeed=7.2"
		+ " BalancoDouble:BalancoViewDouble.sitObjectDefs.spriteNames=Sit0/Sit1," + Swing
		// An ice rink's cat skates for two to four seconds a tile and, walking onto it, slips up to three times.
		+ " IceRink:m_MinActionTime=2,m_MaxActionTime=4,m_MaxWalkIndex=3"
		// A fountain's cat goes from point to point (each point's moveRatio) until it is on one where it ends (exit).
		+ " Fountain2:movePoints.exit=false|true"
		// A castle's cat takes one of its routes from the relay point (relayRouteMask: both), walking from point to point of it.
		+ " Castle:" + Routes + " HalloweenCastle:" + Routes + " SnowCastle2:" + Routes
		// A ball toss game waits for its cats (NONE, which its Update turns into NOT_ENTRY) until the first comes.
		+ " BallTossGame:m_State=NONE"
		+ " Slide:maxUseCount=1 SnowSlide2:maxUseCount=1 BigMushroom:animeTypes=Sit/Sleeping VictoryStand:types=Toss/Second/Third/Audience/Audience"
		+ " TrainMini:defs.imageName=/,defs.charaAnime=SitSide_WithoutTail CoffeeCup:defs.imageName=/,defs.charaAnime=SitSide_WithoutTail"
		// A big wheel's gondola is boarded at -100..-90 degrees and left at 260..265 (a lap on): one there, one across.
		+ " Ferris:FerrisView.gondolaPositionAngle=-95/85 DeptFerris:DeptFerrisView.gondolaPositionAngle=-95/85"
		// A ski run's points are skied (SkiLeft), the wears' twelve runs alike; its lifts move from stop to stop and stop there a fifth of a
		// second each, a ride of a few seconds.
		+ " Ski:spurRoute01_01" + Skied + "spurRoute01_02" + Skied + "spurRoute01_03" + Skied + "spurRoute01_04" + Skied + "spurRoute02_01" + Skied
		+ "spurRoute02_02" + Skied + "spurRoute02_03" + Skied + "spurRoute02_04" + Skied + "spurRoute03_01" + Skied + "spurRoute03_02" + Skied
		+ "spurRoute03_03" + Skied + "spurRoute03_04" + Skied + "changeClothes.Index=0|1|2,skiLift.moveTime=0.2,skiLift.stopTime=0.2";
	const string Skied = ".AnimeKind=SkiLeft,";
	const string Swing = "maxAngularSpeed=150,angularForce=300";
	const string Routes = "relayRouteMask=3,routes.actions.type=Walk";
	// The clips that a part's own Animation plays by name, "Part:Clip>Event,Clip", with the events that they send to the part.
	const string PartAnimations = "Fujisan:SunlizeStart>OnAppearSun,SunlizeEnd>OnHidSun,SunlizeToDefault Turret2:TurretMove";
	// The parts that keep their queue or their moving view in a component beside them: "Part:Component,Component".
	const string PartCompanions = "Balanco:BalancoView BalancoDouble:BalancoViewDouble CoffeeCup:QueueSystem DeptFerris:QueueSystem,DeptFerrisView "
		+ "Ferris:QueueSystem,FerrisView Joyanokane:QueueSystem MerryGoround:QueueSystem NyankoBus:QueueSystem"
		+ " Spring:SpringView";

	static void Deco(SceneBuilder b, GameObject island, GameObject ui)
	{
		// The island deco shop: six items (Button0..5), each with its name, its price on a label, a sold-out label and its icon.
		GameObject shop = ui.transform.Find("DialogIslandDecoShop").gameObject;
		GameObject[] items = new GameObject[6];
		for (int i = 0; i < items.Length; i++) {
			items[i] = b.Button("Button" + i, shop.transform, shop, UI(-250f + 250f * (i % 3), 60f - 160f * (i / 3)), new Vector2(200f, 140f)).gameObject;
			Paths(b, items[i].transform, "Name", "MoneySpace/Price", "MoneySpace/CoinIcon", "SoldOutSpace/SoldOut", "SoldOutSpace/Remain", "Decoparts/Icon");
		}
		shop.GetComponent<IslandDecoShopDialog>().m_ButtonObjects = items;
		// Its preview buys the item or goes back.
		GameObject preview = ui.transform.Find("DialogPreviewIslandDeco").gameObject;
		b.Button("ButtonOK", preview.transform, preview, UI(-120f, -200f), new Vector2(200f, 80f));
		b.Button("ButtonByeBye", preview.transform, preview, UI(120f, -200f), new Vector2(200f, 80f));
		// The ball toss games' referee, beside the GameController (BallTossGameManager: a Singleton of the scene).
		b.Obj("BallTossGameManager", null, typeof(BallTossGameManager));
		// The cat prefab's manager (CharacterAnimeManager, with its Character) before its clip (exSpriteAnimation), which the farm's
		// pickaxe clip asks first: a looped clip ends in the clip's Update, and a state sees it stopped before the manager replays it.
		((GameObject)Resources.Load("start/characterPrefab")).GetComponent<Character>();
		// The SHOP window's decoration tab (Header/TabDecopart) scrolls it to the decorations' shelves, sold from level 10 (SeasenDecoAdd).
		Transform header = b.Obj("Header", ui.transform.Find("DialogSHOP")).transform;
		ButtonManager tab = b.Button("TabDecopart", header, null, UI(-380f, 290f) + Vector3.back * 50f, new Vector2(120f, 50f));
		tab.CallBackClass = tab.gameObject;
		SceneBuilder.Set(tab.gameObject.AddComponent<DialogTabJumper>(), "m_UnlockLevel", 10);
		// The islands' map opens the shop by its fireworks icon (my island's menu, by its DecoButton: the friends part's).
		GameObject map = ui.transform.Find("DialogMoveFriendIsland").gameObject;
		b.Button("Fireworks", map.transform, map, UI(-380f, 240f), new Vector2(100f, 100f));
	}

	// A decoration item's prefab holds its part class (SLOPE: Slope), with the points that the class's fields name.
	static void DecoPrefab(string name, GameObject prefab)
	{
		Type part = PartClass(name);
		if (part != null) DecoPart(prefab, part);
		// Once placed, an item is touched where its sprite's touch mask is opaque (TouchController.ColliderChange): its blank art covers it.
		Texture2D mask = new Texture2D(1, 1);
		mask.SetPixel(0, 0, Color.white);
		prefab.GetComponent<exSprite>().atlas.touchTexture = mask;
	}

	public static Type PartClass(string item)
	{
		if (s_PartClasses == null) {
			s_PartClasses = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			foreach (Type t in typeof(DecopartsManager).Assembly.GetTypes())
				if (typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract) s_PartClasses[t.Name] = t;
			foreach (string pair in PartItems.Split(' ')) s_PartClasses[pair.Split(':')[0]] = s_PartClasses[pair.Split(':')[1]];
		}
		Type part;
		return s_PartClasses.TryGetValue(item, out part) ? part : null;
	}

	// The part on a blank prefab, before its ObjectManager: its entries, seats and routes lie about the part, where a cat reaches them,
	// at the cats' depth (a point's z is its y, as a part stands at its own), as the prefab's data would place them.
	public static DecopartsManager DecoPart(GameObject prefab, Type part)
	{
		DecopartsManager decoparts = (DecopartsManager)prefab.GetComponent(part);
		s_Part = part.Name;
		int k = 0;
		Points(decoparts, prefab.transform, -1, ref k);
		// The clips that its Animation plays by name, each sending its events at its end.
		string clips = Array.Find(PartAnimations.Split(' '), c => c.StartsWith(part.Name + ":"));
		foreach (string clip in clips != null ? clips.Split(':')[1].Split(',') : new string[0]) {
			string[] events = clip.Split('>');
			AnimationClip made = new AnimationClip { name = events[0], length = 1f };
			foreach (string e in events.Skip(1)) made.AddEvent(new AnimationEvent { time = 1f, functionName = e });
			(prefab.GetComponent<Animation>() ?? prefab.AddComponent<Animation>()).AddClip(made, made.name);
		}
		string companions = Array.Find(PartCompanions.Split(' '), c => c.StartsWith(part.Name + ":"));
		foreach (string companion in companions != null ? companions.Split(':')[1].Split(',') : new string[0]) {
			Component c = prefab.GetComponent(part.Assembly.GetType(companion));
			Beside(c, decoparts);
			Beside(decoparts, c);
			int n = 0;
			Points(c, prefab.transform, -1, ref n);
			// A queue hands its first cat to the part's own state.
			QueueSystem queue = c as QueueSystem;
			if (queue != null) queue.transitionState = (CharacterState)Enum.Parse(typeof(CharacterState), "Decoparts_" + part.Name);
		}
		foreach (string pieces in PartPieces.Split(' ')) {
			string[] p = pieces.Split('(')[0].Split(':', '*');
			string[] inner = pieces.Contains("(") ? pieces.Split('(')[1].TrimEnd(')').Split(',') : new string[0];
			if (p[0] != part.Name) continue;
			Transform parent = prefab.transform;
			string[] path = p[1].Split('/');
			for (int i = 0; i < path.Length - 1; i++) {
				parent = Piece(path[i], parent).transform;
				// A piece on the way that a field of the part names is that field's component (its child is found on it).
				FieldInfo f = part.GetField(path[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null && typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(decoparts, parent.gameObject.AddComponent(f.FieldType));
			}
			Type piece = part.Assembly.GetType(path[path.Length - 1]);
			for (int i = 0; i < (p.Length > 2 ? int.Parse(p[2]) : 1); i++) {
				GameObject go = Piece(path[path.Length - 1] + (p.Length > 2 ? i.ToString() : ""), parent);
				foreach (string child in inner) Piece(child, go.transform);
				if (piece == null) continue;
				Component c = go.AddComponent(piece);
				s_Pieces.Wire(c, go.transform, 1);
				int n = 0;
				Points(c, go.transform, -1, ref n);
			}
		}
		string values = Array.Find(PartValues.Split(' '), c => c.StartsWith(part.Name + ":"));
		foreach (string value in values != null ? values.Split(':')[1].Split(',') : new string[0])
			Value(decoparts, prefab.transform, value.Split('=')[0].Split('.'), 0, value.Split('=')[1]);
		// The ice rink is a tile of the ground, which TileDecopartsManager keeps by its map id and MapController.SetObjectType lays as a tile.
		if (part == typeof(IceRink)) prefab.AddComponent<DecoPartTile>();
		OffScene(prefab);
		return decoparts;
	}

	// A field of the part or of its companion that names the other's class is the one beside it, not the blank one that its wiring made.
	static void Beside(Component owner, Component other)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			if (f.FieldType == other.GetType() && f.GetValue(owner) != other) {
				if (f.GetValue(owner) != null) UnityEngine.Object.DestroyImmediate(((Component)f.GetValue(owner)).gameObject);
				f.SetValue(owner, other);
			}
	}

	// The serialized fields of a part or of its inner data, i the entry or seat they belong to (-1: the part's own).
	static void Points(object target, Transform at, int i, ref int k)
	{
		const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = target.GetType(); t != null && t != typeof(DecopartsManager) && t.Assembly == typeof(DecopartsManager).Assembly; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(fields)) {
				if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				object value = f.GetValue(target);
				object made = Point(f.Name, f.FieldType, value, at, i, k++, target is Component);
				if (made != null && made != value) f.SetValue(target, made);
			}
		}
	}

	static object Point(string name, Type type, object value, Transform at, int i, int k, bool own)
	{
		if (name.Contains("Scale") || name.Contains("Vel")) return null;
		if (type == typeof(Vector3)) {
			Vector3 v = (Vector3)value;
			if (v == Vector3.zero && !name.Contains("Offset")) v = PartPoint(name, Math.Max(i, 0), k);
			return new Vector3(v.x, v.y, v.y);
		}
		if (type == typeof(float)) return !own && (float)value == 0f ? (name.Contains("Timing") ? 0.5f : 1f) : null;
		if (type == typeof(int)) return !own && (int)value == 0 && name.ToLower().Contains("ratio") ? 1 : null;
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && typeof(IList).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
		if (element != null && (element.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(element) || Serialized(element))) {
			IList list = (IList)value ?? (IList)(type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
			if (list.Count == 0) {
				string count = Array.Find(PartCounts.Split(' '), c => c.StartsWith(s_Part + "." + name + ":"))
					?? Array.Find(PartCounts.Split(' '), c => c.StartsWith(s_Part + ":"));
				int points = count != null ? int.Parse(count.Split(':')[1]) : 2;
				IList items = type.IsArray ? Array.CreateInstance(element, points) : list;
				for (int n = 0; n < points; n++) {
					object item = element.IsValueType ? Activator.CreateInstance(element) : null;
					if (element == typeof(float)) item = name.Contains("Timing") ? 0.5f : 1f;
					else if (element == typeof(int)) item = name.Contains("Point") || name.Contains("Index") ? 0 : 1;
					else if (element == typeof(GameObject)) item = Piece(name + n, at);
					else if (element == typeof(AnimationClip)) item = new AnimationClip { name = name + n, length = 1f };
					else if (typeof(Component).IsAssignableFrom(element) && !element.IsAbstract) item = Piece(name + n, at).AddComponent(element);
					else if (Serialized(element)) {
						item = Activator.CreateInstance(element);
						s_Pieces.Wire(item, at, 1);
					}
					// A sprite's art is a blank atlas.
					if (item is exSprite) ((exSprite)item).atlas = new exAtlas();
					if (type.IsArray) items[n] = item;
					else items.Add(item);
				}
				list = items;
			}
			for (int n = 0; n < list.Count; n++) {
				object made = Point(name, element, list[n], at, i < 0 ? n : i, k, own);
				if (made != null) list[n] = made;
			}
			return list;
		}
		if (value != null && Serialized(type)) {
			int inner = 0;
			Points(value, at, i, ref inner);
			return value;
		}
		return null;
	}

	// A value of the part's prefab (PartValues) on the field or property at its path, in each element of a list on the way; a component
	// on the way that the prefab lacks is a child of the field's name; a component beside the part is named by its class.
	static void Value(object target, Transform at, string[] path, int p, string value)
	{
		FieldInfo f = null;
		for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
			f = t.GetField(path[p], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		PropertyInfo property = f == null ? target.GetType().GetProperty(path[p]) : null;
		if (f == null && property == null) {
			// A component beside the part, by its class.
			Value(((Component)target).gameObject.GetComponent(target.GetType().Assembly.GetType(path[p])), at, path, p + 1, value);
			return;
		}
		Type type = f != null ? f.FieldType : property.PropertyType;
		object made = f != null ? f.GetValue(target) : property.GetValue(target);
		if (p + 1 < path.Length) {
			if (made == null && typeof(Component).IsAssignableFrom(type)) made = Piece(path[p], at).AddComponent(type);
			// Values apart by '|' go to the elements of a list on the way in turn.
			IList items = made as IList ?? new[] { made };
			string[] values = value.Split('|');
			for (int n = 0; n < items.Count; n++) Value(items[n], at, path, p + 1, values[n % values.Length]);
		} else made = Typed(type, value.Split('/'), target);
		if (f != null) f.SetValue(target, made);
		else property.SetValue(target, made);
	}

	// A value of a field's type: an array of the values apart by '/', an enum's name, a blank clip of that name (a sprite clip in its
	// animation's list).
	static object Typed(Type type, string[] values, object owner)
	{
		if (type.IsArray) {
			Array items = Array.CreateInstance(type.GetElementType(), values.Length);
			for (int i = 0; i < values.Length; i++) items.SetValue(Typed(type.GetElementType(), new[] { values[i] }, owner), i);
			return items;
		}
		if (type.IsEnum) return Enum.Parse(type, values[0]);
		if (type == typeof(AnimationClip)) return new AnimationClip { name = values[0], length = 1f };
		if (type == typeof(exSpriteAnimClip)) {
			exSpriteAnimClip clip = new exSpriteAnimClip { name = values[0] };
			clip.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
			((exSpriteAnimation)owner).animations.Add(clip);
			return clip;
		}
		return Convert.ChangeType(values[0], type, System.Globalization.CultureInfo.InvariantCulture);
	}

	// Inner data of a part, as Unity keeps it in the prefab.
	static bool Serialized(Type type)
	{
		return type.IsClass && type.Assembly == typeof(DecopartsManager).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(type)
			&& (type.Attributes & TypeAttributes.Serializable) != 0;
	}

	// Where a point of a part lies: entries and exits at the walking points next to the part's corners (the first where a cat stands
	// on the part's own grid), the other points on the part, each field a little apart.
	static Vector3 PartPoint(string name, int i, int k)
	{
		Vector3 entry = new Vector3(-2f + 4f * (i % 2), 1f + 2f * (i / 2 % 2), 0f);
		string n = name.ToLower();
		if (n.Contains("entry") || n.Contains("exit") || n.Contains("wait")) return entry;
		return new Vector3(entry.x * 0.5f, entry.y + 0.05f * k, 0f);
	}

	// A child of a part's prefab: the prefab is an asset, whose objects come alive in its copies only.
	static GameObject Piece(string name, Transform parent)
	{
		GameObject go = s_Pieces.Obj(name, parent);
		OffScene(go);
		return go;
	}

	// The colours of the decorations' colour variations (GameController.ColorVariationDeco), as many as its variations: blank, white.
	const string DecoColors = "PINWHEELCOLOR:10 TIRECOLOR:4 GOTHICFENCECOLOR:4 PARKFENCECOLOR:6 BALLTOSSGAMECOLOR:4 HEARTFENCECOLOR:6 JAPANESETILE:4";

	static void DecoWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameController gc = b.Root("GameController").GetComponent<GameController>();
		foreach (string colors in DecoColors.Split(' '))
			SceneBuilder.Set(gc, colors.Split(':')[0], Enumerable.Repeat(Color.white, int.Parse(colors.Split(':')[1])).ToArray());
		// A decoration's icon in the SHOP wears up to two option sprites (ShopIconHelper: a house's closed door, a pinwheel's wheel):
		// the shop item's icon and the clerk's.
		ShopDialog shop = ui.transform.Find("DialogSHOP").GetComponent<ShopDialog>();
		IconOptions(b, shop.m_ShopItemObj, "m_ItemIconOptions", shop.m_ShopItemObj.m_ItemIcon);
		IconOptions(b, shop.m_AkindoSpeech, "m_ItemOptions", SceneBuilder.Get<exSprite>(shop.m_AkindoSpeech, "m_IconTexture"));
		// The decoration tab and the campaigns' tabs bring their shelves to the top row.
		var tabs = new Dictionary<DialogTabJumper, GameObject> { { shop.transform.Find("Header/TabDecopart").GetComponent<DialogTabJumper>(), shop.m_DecoPartShelf } };
		foreach (string campaign in new[] { "Snoopy", "Funassyi" })
			tabs[SceneBuilder.Get<DialogTabJumper>(shop, "m_" + campaign + "CampaignTabJumber")] = SceneBuilder.Get<GameObject>(shop, "m_" + campaign + "Shelf");
		foreach (KeyValuePair<DialogTabJumper, GameObject> tab in tabs) {
			SceneBuilder.Set(tab.Key, "m_TargetDialog", shop);
			SceneBuilder.Set(tab.Key, "m_TargetTransform", tab.Value.transform);
			SceneBuilder.Set(tab.Key, "m_Offset", 150f);
			// A tab is its board and its words, shown faint below its level, and its collider.
			SceneBuilder.Set(tab.Key, "m_Sprites", new[] { b.Obj("Board", tab.Key.transform, typeof(exSprite)).GetComponent<exSprite>() });
			TextMeshHelper text = b.Obj("Text", tab.Key.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
			b.Wire(text, text.transform, 1);
			SceneBuilder.Set(tab.Key, "m_Text", text);
			SceneBuilder.Set(tab.Key, "m_Collider", tab.Key.GetComponent<BoxCollider>());
		}
		// The cat's shadow is its child "Shadow", which the parts' states move and hide.
		GameObject cat = SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab");
		// A cat that played on a part plays on one again after a while.
		cat.GetComponent<Character>().UseDecopartsInterval = 20;
		CharacterAnimeManager anime = cat.GetComponent<CharacterAnimeManager>();
		Paths(b, cat.transform, "Shadow");
		anime.shadow = cat.transform.Find("Shadow").gameObject;
		// Its reflection on the salt flat's water mirror (CharacterState_Decoparts_SalarDeUyuni).
		b.Obj("Reflection", cat.transform, typeof(exSprite));
		// Its throw in the ball toss game lets the ball go at the clip's first frame (CharacterState_Decoparts_BallTossGame: CALLBACK_INFO(0)).
		cat.GetComponent<exSpriteAnimation>().animations.Add(EventClip("tamaire_body", 1, 0.2f));
		// Its eyelids, nail and stamping dust, which the parts' animations show.
		b.Wire(anime, cat.transform, 1);
	}

	static void IconOptions(SceneBuilder b, object owner, string field, exSprite icon)
	{
		SceneBuilder.Set(owner, field, new[] { b.Obj("Option0", icon.transform, typeof(exSprite)).GetComponent<exSprite>(),
			b.Obj("Option1", icon.transform, typeof(exSprite)).GetComponent<exSprite>() });
	}
}
