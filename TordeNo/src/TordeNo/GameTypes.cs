/*
 * Enumerations and a point struct shared by the game: animation indices, input methods, the main
 * state machine's steps, level object kinds and tile properties.
 */
namespace TordeNo {
	internal enum Anim {
		Stay = 0,
		Walk = 1,
		jump = 2,
		Fall = 3,
		borde = 4,
		endLevel = 5,
		Fly = 6,
		Transport = 7,
		Kick = 8,
		/// <summary>
		/// Kick and disappear both hold 8, so the two compare equal.
		/// </summary>
		disappear = 8,
		duckAppear = 9,
		/// <summary>
		/// The bomb values start again at 0 and overlap Stay through Fall, so an Anim value alone
		/// does not tell which set it came from.
		/// </summary>
		BOMB_EXPAND = 0,
		BOMB_EXPLOS1 = 1,
		BOMB_EXPLOS2 = 2,
		BOMB_STAY = 3,
	}

	public enum ControlMethod {
		InScreenControls = 1,
		Keyboard = 2,
		Pad = 3
	}

	internal enum FSMStatus
	{
		FSM_INITIALIZE_LOADING_THREAD = 0,
		FSM_START_MENU = 1,
		FSM_INIT_GAME = 2,
		FSM_GAME_LOADING_REPLAY = 3,
		FSM_FIRST_LOAD = 4,
		FSM_LOAD_CONFIGURATION = 5,
		FSM_SECOND_LOAD = 6,
		FSM_WAIT_END_SECOND_LOAD = 7,
		FSM_THIRD_LOAD = 8,
		FSM_MENU = 9,
		FSM_LOAD_LEVEL = 10,
		FSM_LOAD_LEVEL_WAIT_THREAD = 11,
		FSM_PLAYING = 12
	}
	
	public enum ObjectType {
		/// <summary>
		/// Values count up from 0 in declaration order, so inserting a member renumbers every later
		/// one.
		/// </summary>
		PEDRA_AGAFABLE,
		PLAYER_START,
		RAT_START,
		RAT_END,
		TELEPORT,
		
		UL_TUBE,
		UR_TUBE,
		DL_TUBE,
		DR_TUBE,
		
		LIFT1,
		
		THROW_UP,
		THROW_RIGHT,
		THROW_DOWN,
		THROW_LEFT,
		BOMB,
		
		SWITCH,
		DOOR_BLUE,
		DOOR_RED,
		DOOR_GREEN,
		NOTIFY,
		
		VERTICAL_TUBE,
		HORIZONTAL_TUBE,
		
		PEDRA_NO_AGAFABLE,
		CARGOL,
		SHOP,
		ENEMY1,
		ENEMY2,
		EGG
	}

	internal struct Punt2D {
		public int x;
		public int y;
	}
	
	public enum TileProp
	{
		SOLID = 0,
		TRANSPARENCY = 1,
		VERTICAL_PASSAGE = 3,
		LAUNCH_UP = 4,
		LAUNCH_RIGHT = 5,
		LAUNCH_DOWN = 6,
		LAUNCH_LEFT = 7,
		HORIZONTAL_RAT_PASSAGE = 8,
		VERTICAL_RAT_PASSAGE = 9,
		RAT_PASSAGE_UP_LEFT = 10,
		RAT_PASSAGE_UP_RIGHT = 11,
		RAT_PASSAGE_DOWN_LEFT = 12,
		RAT_PASSAGE_DOWN_RIGHT = 13,
		DESTRUCTIBLE = 14,
		DAMAGE_ON_WALK = 15,
		DOOR_GENERATOR = 16,
		DOOR_SWITCH = 17,
		/// <summary>
		/// PUSH_BACK is declared last but holds 2, the value between TRANSPARENCY and
		/// VERTICAL_PASSAGE.
		/// </summary>
		PUSH_BACK = 2,
	};
}
