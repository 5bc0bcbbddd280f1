/*
 * Drives the leaderboard screen, where LeaderBoardBoardButton tabs pick the board type (me,
 * friend, top) and key tabs pick which score key is shown. Both kinds of tab call a showBoard
 * overload on LeaderBoardController, which stores the value it was given and redraws with the
 * other value left as it was. On its first enable the controller builds 100 rows from the
 * template. Each redraw fills those rows from the server rankings, hides the rest, resets the
 * scroll panel, and can scroll down to the player's own row.
 */
using ZallaDexLogin;
using UnityEngine;

public class LeaderBoardBoardButton : MonoBehaviour
{
	public UISprite mySprite;
	public LeaderBoardController boardController;
	public leaderboardType type;
	public bool defaultButton;
	/// <summary>
	/// The other tabs in the group; select() calls deselect on each entry, so every slot must be
	/// filled.
	/// </summary>
	public LeaderBoardBoardButton[] neigbor = new LeaderBoardBoardButton[2];

	static Color brown = new Color(225/255f, 200/255f, 150/255f);
	
	void Start() {
		if(defaultButton)
			mySprite.color = brown;
	}

	void OnPress(bool pressed) {
		if(pressed) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			select();
		}
	}

	public void deselect() {
		mySprite.color = Color.white;
	}

	/// <summary>
	/// Highlights this tab, turns its neighbours white and redraws with this board type, keeping
	/// the key the controller already holds.
	/// </summary>
	public void select() {
		mySprite.color = brown;
		for(int i=0; i<neigbor.Length; i++)
			neigbor[i].deselect();
		boardController.showBoard(type);
	}
}

public class LeaderBoardController : MonoBehaviour
{
	public UILabel boardName, myRank, myScore;
	public GameObject rowTemplate;
	public LeaderBoardRow[] rows;
	bool rowInited;
	public UIPanel scrollView;

	/// <summary>
	/// Current key and board type are kept between calls so each tab callback can change one of
	/// them and redraw with the other unchanged.
	/// </summary>
	string scoreKey = "playerLvl";
	leaderboardType boardType = leaderboardType.me;
	float rowHeight = 30;

	void OnEnable() {
		// Rows are built only once; later enables just redraw. Row 0 is the template itself and
		// rows 1-99 are clones placed rowHeight*i below it, so row 3 sits 90 units under the
		// template.
		if(!rowInited) {	//instantiate
			rowInited = true;
			rows = new LeaderBoardRow[100];
			rows[0] = rowTemplate.GetComponent<LeaderBoardRow>();
			Vector3 templatePos = rowTemplate.transform.localPosition;
			Transform parent = rowTemplate.transform.parent;
			for(int i=1; i<rows.Length; i++) {
				rows[i] = (Instantiate(rowTemplate) as GameObject).GetComponent<LeaderBoardRow>();
				Transform t = rows[i].transform;
				t.parent = parent;
				t.localPosition = templatePos;
				t.localScale = Vector3.one;
				t.localPosition += new Vector3(0, -rowHeight*i, 0);
			}
		}
		showBoard(scoreKey, boardType);
	}

	//key button call back
	public void showBoard(string key) {
		scoreKey = key;
		showBoard(scoreKey, boardType);
	}
	//bord button call back
	public void showBoard(leaderboardType type) {
		boardType = type;
		showBoard(scoreKey, boardType);
	}

	/// <summary>
	/// The header, own score and own rank are read for key before the list is drawn; a score or
	/// rank of 0 shows as "- -". For example, key playerLvl with score 12 shows "Lv12", while any
	/// other key shows the bare number.
	/// </summary>
	public void showBoard(string key, leaderboardType type) {
		//refresh header
		boardName.text = TextLocalization.Language.text(key) + TextLocalization.Language.text("ldrboard");
		Ranking[] ranks = null;
		//My Rank info
		int score = GameServer.readMyScore(key);
		if(score == 0)
			myScore.text = "- -";
		else {
			if(key == "playerLvl")
				myScore.text = "Lv"+score;
			else
				myScore.text = score.ToString();
		}
		int rank = GameServer.readMyRank(key);
		myRank.text = (rank == 0?"- -":"No."+rank);

		// A type outside these three cases leaves ranks null, so it takes the empty-board branch
		// below.
		switch(type) {
		case leaderboardType.me:
			ranks = GameServer.readLeaderboard(key);
			break;
		case leaderboardType.friend:
			ranks = GameServer.readLeaderboardFriends(key);
			break;
		case leaderboardType.top:
			ranks = GameServer.readLeaderboardTop(key);
			break;
		}

		// With no rankings every row is hidden and the scroll panel is returned to its unscrolled
		// position.
		if(ranks == null || ranks.Length == 0) {	//fail
			for(int i=0; i<rows.Length; i++)
				rows[i].disable();
			//reposition scroll view
			scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
			scrollView.clipOffset = Vector2.zero;
			return;
		}

		// The top board never highlights the player; on the other boards the last row flagged isMe
		// becomes myIndex.
		bool markMe = type != leaderboardType.top;
		int myIndex = 0;
		//set the list info
		for(int i=0; i<ranks.Length; i++) {
			bool isMe = markMe && ranks[i].isMe;
			// Indexing rows[i] requires the server to return no more than the 100 rows built
			// above.
			rows[i].setup("No."+ranks[i].rank, ranks[i].nick, ranks[i].score.ToString(), isMe);
			if(isMe)
				myIndex = i;
		}
		//disable if empty
		for(int i=ranks.Length; i<rows.Length; i++)
			rows[i].disable();
		//reposition scroll view
		scrollView.cachedTransform.localPosition += new Vector3(scrollView.clipOffset.x, scrollView.clipOffset.y, 0);
		// Adding clipOffset back to the panel position and then zeroing it undoes any earlier
		// scroll, so each board opens at its first row.
		scrollView.clipOffset = Vector2.zero;
		//scroll to my row
		if(myIndex > 11) {
			// Rows beyond index 11 are treated as off screen, so the panel scrolls until the
			// player's row has two rows above it. For myIndex 20 it moves by 18*30 = 540 units and
			// sets clipOffset y to -540.
			scrollView.cachedTransform.localPosition += new Vector3(0, rowHeight*Mathf.Max(0, myIndex-2), 0);
			scrollView.clipOffset = new Vector2(0, -rowHeight*Mathf.Max(0, myIndex-2));
		}
	}
}
