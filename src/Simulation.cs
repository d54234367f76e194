/*
 * Builds a 3D knit-structure simulation from a loaded project and renders it. StartSimulation
 * creates a fresh SimulationContext, then fills one or two OctopusSet grids, depending on the
 * project type. InitOctopusData walks each guide bar's chainlink courses and threading. It hands
 * each threaded needle to one of three builders, which attach HEAD, LEG and SLEG components to
 * grid cells. For Tricot and DoubleRaschel, Optimize then adds MLEG links, relaxes cell positions
 * and computes head widths before Render draws the result. The project, the context and the bar
 * counts are shared by every step, so StartSimulation must run after the project has been loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using DoubleRaschel;

public class Simulation : MonoBehaviour
{
	[Header("[Octopus Set]")]
	public Transform octopusSetParent = null;
	/// <summary>
	/// Filled for Tricot and DoubleRaschel projects, and always cleared and scanned by Clear and
	/// Show_PileLeg.
	/// </summary>
	public OctopusSet frontOctopusSet = null;
	/// <summary>
	/// Filled for DoubleRaschel and Jacquard projects.
	/// </summary>
	public OctopusSet backOctopusSet = null;
	/// <summary>
	/// Replaced on every StartSimulation run. Its arrWidth is read by the fixed indexes 0 and 2 in
	/// StartSimulation and by (int)barFace elsewhere, so the face values and those indexes must
	/// stay matched.
	/// </summary>
	public SimulationContext context = null;
	public Project project = null;
	
	[Header("Prefabs")]
	[SerializeField]
	SLEG slegPrefab = null;	//Slack Leg Prefab
	[SerializeField]
	LEG legPrefab = null;	//Leg Prefab
	[SerializeField]
	HEAD headPrefab = null;	//Head Prefab
	[SerializeField]
	GameObject jacquard = null;

	/// <summary>
	/// Number of front draw entries. It is passed to frontOctopusSet.Initialize as its bar count.
	/// </summary>
	int frontBarCount = 0;
	int backBarCount = 0;
	/// <summary>
	/// Bar layers with an index below this value are flagged as pile on every component built for
	/// them. Only the DoubleRaschel and Jacquard branches assign it.
	/// </summary>
	int pileBarCount = 0;
	
	/// <summary>
	/// Copied into context.span_effect. When set, Optimize also moves each used cell vertically,
	/// not just horizontally.
	/// </summary>
	public bool optimization = false;

	public void InitializeData(string fileName)
	{
		LoadData (fileName);

		// The simulation starts only when UIManager.FileLoaded is true after loading.
		if (UIManager.FileLoaded)
		{
			StartSimulation ();
		}
	}

	/// <summary>
	/// Order matters here. Each face is initialized before its octopus data is built, optimized
	/// before it is rendered, and the mirror scale is applied last.
	/// </summary>
	public void StartSimulation()
	{
		context = new SimulationContext(project);
		context.span_effect = optimization;
		// The whole build runs at unit scale. The X mirror is put on only after every component
		// has been created and drawn.
		this.gameObject.transform.localScale = Vector3.one;
		switch (project.environment.type) 
		{
			case ProjectType.ProjectTricot:
				Common.CORRECTION_FACTOR = 0.0038f;
				// Centres the parent on the stitch area. Example: arrWidth[0] 100 and realDistX 20
				// give 100*20*0.01*0.5 = 10. nHeight 40 and realDistY 25 give 5, so the parent
				// sits at (10, 5, 0).
				this.octopusSetParent.transform.position = new Vector3(context.arrWidth[0] * context.realDistX * 0.01f * 0.5f, context.nHeight * context.realDistY * 0.01f * 0.5f, 0);
				frontBarCount = project.guidebar.GetDrawEntries(BarFace.FaceFront).Count;
				frontOctopusSet.Initialize (project, context.arrWidth [0], context.nHeight, frontBarCount, context.realDistX, context.realDistY);

				InitOctopusData(BarFace.FaceFront);

				// Optimize needs the grid filled by InitOctopusData, because it only moves cells
				// marked as used.
				Optimize (BarFace.FaceFront);

				Render ();
				break;
			case ProjectType.ProjectDoubleRaschel:
				Common.CORRECTION_FACTOR = 0.0025f;
				this.octopusSetParent.transform.position = new Vector3(context.arrWidth[0] * context.realDistX * 0.01f * 0.5f, context.nHeight * context.realDistY * 0.01f * 0.5f, 0);
				this.octopusSetParent.transform.rotation = Quaternion.Euler(Vector3.zero);
				frontBarCount = project.guidebar.GetDrawEntries(BarFace.FaceFront).Count;
				backBarCount = project.guidebar.GetDrawEntries(BarFace.FaceBack).Count;
				// Integer division of the pile bar list. For example, 6 entries give 3 pile layers
				// and 5 entries give 2.
				pileBarCount = project.guidebar.pilebarList.Count / 2;

				// The front grid is sized by arrWidth[0] and the back grid by arrWidth[2],
				// matching the centring above.
				frontOctopusSet.Initialize (project, context.arrWidth [0], context.nHeight, frontBarCount, context.realDistX, context.realDistY);
				backOctopusSet.Initialize (project, context.arrWidth [2], context.nHeight, backBarCount, context.realDistX, context.realDistY);

				InitOctopusData(BarFace.FaceFront);
				InitOctopusData(BarFace.FaceBack);

				Optimize(BarFace.FaceFront);
				Optimize(BarFace.FaceBack);
				Render();
				break;
			case ProjectType.ProjectJacquard:
				// Jacquard centres on the back width, builds only the back face and skips
				// Optimize.
				this.octopusSetParent.transform.position = new Vector3(context.arrWidth[2] * context.realDistX * 0.01f * 0.5f, context.nHeight * context.realDistY * 0.01f * 0.5f, 0);
				//Right Side는 스코프에 나오는 면 Left Side는 스코프에 나오지 않는 면
				backBarCount = project.guidebar.GetDrawEntries(BarFace.FaceBack).Count;
				pileBarCount = project.guidebar.pilebarList.Count / 2;
				backOctopusSet.Initialize (project, context.arrWidth [2], context.nHeight, backBarCount, context.realDistX, context.realDistY);

				InitOctopusData(BarFace.FaceBack);

				Render();
				break;
		}

		// Mirrors the finished simulation along X.
		this.gameObject.transform.localScale = new Vector3(-1, 1, 1);
	}

	/// <summary>
	/// Builds every cell component for one face. For each bar layer that has a draw entry and a
	/// chainlink, it classifies the chain and expands the threading to one entry per needle. It
	/// then sweeps the face width and chooses a builder for each course from the shape of
	/// consecutive courses.
	/// </summary>
	void InitOctopusData(BarFace barFace)
	{
		List<int> barEntry = null;
		if (barFace == BarFace.FaceFront) barEntry = context.frontBarEntry;
		else if (barFace == BarFace.FaceBack) barEntry = context.backBarEntry;

		int layer = 0; // 실제 바의 Index 값
		bool isPile = true; // Bar 색 정하기 전 판단
		for (int i = 0; i < barEntry.Count; i++) 
		{
			// Once i reaches pileBarCount the flag stays false for all later layers, because the
			// entries are visited in index order.
			if (i >= pileBarCount) 
			{
				isPile = false;
			}
			layer = i;
			// A layer with no draw entry, or whose chainlink slot is null, gets no components.
			Bar curBar = project.guidebar.GetDrawEntry(barFace, layer);
			if (curBar != null) 
			{
				Chainlink curChainlink = project.chainlinks.list_Chainlink [curBar.chainlink];
				if (curChainlink != null) 
				{
					// 체인 레이어 특징 파악 -> 직선? jump가 없는 형태(ex. 1/3, 1/10, 3/5 3/15 등등)
					bool isStraight = true;
					// The chain is straight when every course from 0 to nHeight-1 has x1 equal to
					// x2. For example, courses (1,1),(3,3) are straight, while (1,1),(1,2) are
					// not.
					for (int c = 0; c < context.nHeight; c++) 
					{
						Course curCourse = curChainlink.GetCourseClamp (c);
						if (curCourse.x1 != curCourse.x2) 
						{
							isStraight = false;
							break;
						}
					}

					// Stitch가 Line을 그리는 형태
					bool lineStraight = true;
					// This is stricter than isStraight: each course's x1 must equal both x1 and x2
					// of the following course. Courses (2,2),(2,2) pass; (2,2),(3,3) fail,
					// although they are straight.
					for (int c = 0; c < context.nHeight; c++)
					{
						Course curCourse = curChainlink.GetCourseClamp (c);
						Course nextCourse = curChainlink.GetCourseClamp (c + 1);
						if (curCourse.x1 != nextCourse.x1 || curCourse.x1 != nextCourse.x2)
						{
							lineStraight = false;
							break;
						}
					}

					// Sums every threading count. Threadings with counts 2 and 3 give offsetX 5
					// and a five-entry list: the first threading twice, then the second three
					// times.
					int offsetX = 0; // 체인링크 전개오류로 추측하여 압축하여서 표현
					List<Threading> threadingInfo = new List<Threading>(); // 기존의 리스트보다 필요한 threadingInfo가 더 길어질 수 있으니 새로운 리스트를 생성.
					for (int s = 0; s < curBar.threadingList.Count; s++) 
					{
						offsetX += curBar.threadingList [s].count;
						for (int k = 0; k < curBar.threadingList [s].count; k++)
						{
							threadingInfo.Add(curBar.threadingList [s]);
						}
					}
					// The modulo steps below need completeNeedle and offsetX to be above zero. A
					// bar therefore needs a written needle length and at least one threading with
					// a positive count.
					int completeNeedle = 0; // 작성된 바늘 길이 값
					if (barFace == BarFace.FaceFront) 
					{
						completeNeedle = project.guidebar.complete_needle_front;
					}
					else if (barFace == BarFace.FaceBack) 
					{
						completeNeedle = project.guidebar.complete_needle_back;
					}

					// nWidth가 guidebar에서 작성된 needle 값(complete_needle)과 다를 수 있기 때문.
					for (int x = 0; x < context.arrWidth [(int)barFace]; x++) 
					{
						// Repeats the threading pattern across the face. With completeNeedle 8 and
						// offsetX 5, x 11 gives 11%8 = 3 and then 3%5 = 3, while x 14 gives 6 and
						// then 1.
						int curWidth = x % completeNeedle; // 작성되지 않을 코스가 있을 수 있기 때문.
						curWidth = curWidth % offsetX;

						// A threaded needle whose yarn index names no yarn is laid as an empty one.
						if (threadingInfo [curWidth].type && threadingInfo [curWidth].yarnIndex >= 0 && threadingInfo [curWidth].yarnIndex < project.yarns.yarnList.Count) 
						{ // empty(0) / have needle(1)
							// Compares each course y with course y+1. The choice depends on
							// whether y is straight and whether y+1 swings, and course_index is
							// always y.
							for (int y = 0; y < context.nHeight; y++) 
							{
								Course curCourse = curChainlink.GetCourseClamp (y + 1);
								Course prevCourse = curChainlink.GetCourseClamp (y);
								// When course y is straight, a chain that is straight throughout
								// is built in one InitChainLinear call covering every course, and
								// the course loop ends. Otherwise the course is skipped and
								// nothing is built for it.
								if (prevCourse.x1 == prevCourse.x2) 
								{ // before state long jump 
									// straight인지 확인 및 처리
									if (isStraight) 
									{
										InitChainLinear (project, barFace, layer, curBar, x, threadingInfo[curWidth], lineStraight, isPile);
										break;
									}
									else 
									{
										// long case
										continue;
									}
								}
								else 
								{
									// normal and curState long jump
									if (curCourse.x1 == curCourse.x2) 
									{
										InitChainNormalAndUpLinear (project, barFace, layer, curBar, x, threadingInfo[curWidth], y, lineStraight, isPile);
									}
									// normal and normal
									else 
									{
										InitChainNormalAndNormal (project, barFace, layer, curBar, x, threadingInfo[curWidth], y, lineStraight, isPile);
									}
								}
							}
							// With IS_ONE_LOOP set, only the first needle of this bar that passes
							// the threading check is built. The break leaves the width loop, not
							// just the course loop.
							if (Common.IS_ONE_LOOP) break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps a face to its grid. Any other face returns null, and the callers below dereference the
	/// result without a check.
	/// </summary>
	public OctopusSet GetOctopusSet(BarFace barFace)
	{
		switch (barFace) 
		{
		case BarFace.FaceFront:
			return frontOctopusSet;
		case BarFace.FaceBack:
			return backOctopusSet;
		default:
			return null;
		}
	}

	/// <summary>
	/// Builds one SLEG per course for a chain whose courses never swing, all in the column of
	/// needle x. Each SLEG links its cell to the next course's cell one row up.
	/// </summary>
	void InitChainLinear(Project project, BarFace barFace, int layer , Bar curBar, int x, Threading info, bool straight, bool isPile)
	{
		Yarn yarn = null;
		if (info.yarnIndex >= 0 && info.yarnIndex < project.yarns.yarnList.Count) 
		{
			yarn = project.yarns.yarnList [info.yarnIndex];
		}
		Chainlink curChainlink = project.chainlinks.list_Chainlink [curBar.chainlink];
		OctopusSet curOctopus = GetOctopusSet (barFace);

		int xStart = curBar.xStart;
		// Carries the last chosen direction into the next course. A tie in the position comparison
		// then repeats the earlier direction, and the first course defaults to right.
		bool isR_Sleg = true; 

		for (int y = 0; y < this.context.nHeight; y++) 
		{
			POINT curPoint;
			curPoint = new POINT ();
			POINT linkPoint; 
			linkPoint = new POINT ();
		
			Course prevCourse = curChainlink.GetCourseClamp (y - 1);
			Course curCourse = curChainlink.GetCourseClamp (y);
			Course nextCourse = curChainlink.GetCourseClamp (y + 1);
			Course nextNextCourse = curChainlink.GetCourseClamp (y + 2);

			// Absolute needle position = course offset + needle column + the bar's start. For
			// example, x1 2, x 5 and xStart 3 give 10.
			int preOctoX1 = prevCourse.x1 + x + xStart;
			int curOctoX1 = curCourse.x1 + x + xStart;
			int nextOctoX1 = nextCourse.x1 + x + xStart;
			int nextNextOctoX1 = nextNextCourse.x1 + x + xStart;
			int preOctoX2 = prevCourse.x2 + x + xStart;
			int curOctoX2 = curCourse.x2 + x + xStart;
			int nextOctoX2 = nextCourse.x2 + x + xStart;
			int nextNextOctoX2 = nextNextCourse.x2 + x + xStart;

			// Whichever of the pair is larger drops by one, and an equal pair is left unchanged.
			// So (10,12) becomes (10,11), (12,10) becomes (11,10), and (7,7) stays (7,7). The same
			// rule is used for every pair in this class.
			if (preOctoX1 > preOctoX2) 
			{
				preOctoX1--;
			}
			if (preOctoX2 > preOctoX1)			
			{
				preOctoX2--;
			}
			if (curOctoX1 > curOctoX2)
			{
				curOctoX1--;
			}
			if (curOctoX2 > curOctoX1)
			{
				curOctoX2--;
			}
			if (nextOctoX1 > nextOctoX2)
			{
				nextOctoX1--;
			}
			if (nextOctoX2 > nextOctoX1)
			{
				nextOctoX2--;
			}
			if (nextNextOctoX1 > nextNextOctoX2)
			{
				nextNextOctoX1--;
			}
			if (nextNextOctoX2 > nextNextOctoX1)
			{
				nextNextOctoX2--;
			}

			// ClipXY turns the absolute position into a grid point. The link keeps the raw column
			// shift to the next course, so it may lie outside the grid until Before_Optimize clips
			// it.
			curPoint = curOctopus.ClipXY (curOctoX1, y); 
			linkPoint.x = curPoint.x + (nextOctoX1 - curOctoX1);
			linkPoint.y = curPoint.y + 1;

			// Grid position scaled by the real needle and course distances. Optimize later shifts
			// posX, and posY as well when span_effect is on.
			Octopus octopus = curOctopus.GetOctopus (curPoint.x, curPoint.y);
			octopus.posX = curPoint.x * context.realDistX;
			octopus.posY = curPoint.y * context.realDistY;
			octopus.used = true;

			//init sleg
			SLEG slegLeg = GameObject.Instantiate<SLEG> (this.slegPrefab);
			slegLeg.Layer = layer; 
			slegLeg.yarn = yarn; 
			slegLeg.isTransParent = info.transparent;
			slegLeg.link = linkPoint;
			slegLeg.ls = LEG_STATE.NORMAL_LEG;

			if (layer < pileBarCount) 
				slegLeg.isPile = true;

			// A chain whose position never changes at all gets a C_SLEG at both ends. Any other
			// straight chain gets an R_SLEG or L_SLEG at each end.
			if (straight) 
			{
				slegLeg.slt1 = SLEG_TYPE.C_SLEG;
				slegLeg.slt2 = SLEG_TYPE.C_SLEG;
			}
			else 
			{
				// The start side comes from how this course's x1 lies relative to the previous
				// course's x2. For example, previous x2 2 and current x1 4 give R_SLEG, while a
				// tie reuses isR_Sleg.
				if (curCourse.x1 > prevCourse.x2)
				{
					slegLeg.slt1 = SLEG_TYPE.R_SLEG;
				}
				else if (curCourse.x1 < prevCourse.x2)
				{
					slegLeg.slt1 = SLEG_TYPE.L_SLEG;
				}
				else 
				{
					if (isR_Sleg) 
					{
						slegLeg.slt1 = SLEG_TYPE.R_SLEG;
					}
					else 
					{
						slegLeg.slt1 = SLEG_TYPE.L_SLEG;
					}
				}

				// The end side comes from comparing the next course's x1 with this course's x2. It
				// also records the direction, which later ties in the next course reuse.
				if (nextCourse.x1 > curCourse.x2)
				{
					slegLeg.slt2 = SLEG_TYPE.R_SLEG;
					isR_Sleg = true;
				}
				else if (nextCourse.x1 < curCourse.x2)
				{
					slegLeg.slt2 = SLEG_TYPE.L_SLEG;
					isR_Sleg = false;
				}
				else
				{
					if (isR_Sleg) 
					{
						slegLeg.slt2 = SLEG_TYPE.R_SLEG;
					}
					else 
					{
						slegLeg.slt2 = SLEG_TYPE.L_SLEG;
					}
				}
			}
			slegLeg.ratio = curCourse.runin;
			octopus.ListOfSLeg.Add (slegLeg);
			// Parenting under the octopus moves the component with the cell. The per-set counters
			// track how many components of each kind exist.
			slegLeg.transform.parent = octopus.transform;
			curOctopus.m_nSLegCount++;
		}
	}

	/// <summary>
	/// Handles a lap at course_index followed by straight courses. It puts the head or heads and
	/// one leg at the lap cell, with the leg spanning up to the next course that swings. For middle
	/// layers, the straight courses in between are filled with SLEGs instead.
	/// </summary>
	void InitChainNormalAndUpLinear(Project project , BarFace barFace, int layer, Bar curBar, int x, Threading info, int course_index, bool straight, bool isPile)
	{
		Yarn yarn = null;
		if (info.yarnIndex >= 0 && info.yarnIndex < project.yarns.yarnList.Count) 
		{
			yarn = project.yarns.yarnList [info.yarnIndex];
		}
		Chainlink curChainlink = project.chainlinks.list_Chainlink [curBar.chainlink];
		OctopusSet curOctopus = GetOctopusSet (barFace);

		Course curState = curChainlink.GetCourseClamp (course_index);
		Course nextState = curChainlink.GetCourseClamp (course_index + 1);
		Course checkLongState = curState;

		var isFront = true;
		if (barFace == BarFace.FaceBack)
			isFront = false;

		int nextHeight = 0;

		// 패턴 시작 index값
		int xStart = curBar.xStart;
		// The roles are swapped here: realX1 starts from the course's x2 and realX2 from its x1.
		// The larger of the two then drops by one.
		int realX1 = curState.x2 + x + xStart;
		int realX2 = curState.x1 + x + xStart;

		if (realX1 > realX2) 
			realX1--;
		if (realX2 > realX1) 
			realX2--;

		// Counts the courses ahead until one swings. For example, if course_index+1 and +2 are
		// straight and +3 swings, nextLong is 3 and checkLongState is course +3. With no swing in
		// range, the loop stops at nHeight and checkLongState holds the last course checked.
		int nextLong = 1;
		for (; nextLong < context.nHeight; nextLong++) 
		{
			checkLongState = curChainlink.GetCourseClamp (course_index + nextLong);
			if (checkLongState.x1 != checkLongState.x2) 
				break;
		}

		// Target column of the long leg: the swinging course's x1, one less when x1 exceeds x2.
		int recordX = checkLongState.x1 + x + xStart;

		if (checkLongState.x1 > checkLongState.x2) 
			recordX--;

		POINT joinedPoint = curOctopus.ClipXY (realX1, course_index);
		POINT linkPoint;
		// The link spans nextLong rows, not one, so the leg reaches past every straight course in
		// between.
		linkPoint.x = joinedPoint.x + (recordX - realX1);
		linkPoint.y = joinedPoint.y + nextLong;
		Octopus octopus = curOctopus.GetOctopus (joinedPoint.x, joinedPoint.y);
		octopus.posX = joinedPoint.x * context.realDistX;
		octopus.posY = joinedPoint.y * context.realDistY;

		// Pile layers record which cell follows this one. The next key comes from the next
		// course's x2 and sits one course up.
		if (layer < pileBarCount) 
		{
			OctopusData octoData = new OctopusData ();
			octoData.Layer = layer;
			octoData.curKeyX = joinedPoint.x;
			octoData.curKeyY = joinedPoint.y;

			int nextOctopusKey_X = this.GetNextOctopusKeyX (nextState.x1, nextState.x2, x, xStart);
			int nextOctopusKey_Y = course_index + 1;
			octoData.nextKeyX = nextOctopusKey_X;
			octoData.nextKeyY = nextOctopusKey_Y;

			octopus.datas.Add (octoData);
		}
		octopus.used = true;
		// Every head-bearing cell starts with hasHead set. Before_Optimize clears it where the
		// cell above is unused.
		octopus.hasHead = true;

		// A sheared course gets Common.COUNT_SHEARING heads, each numbered by
		// shearing_Head_Number. Any other course gets exactly one head.
		if (curState.isShearing) 
		{
			for (int softHeadCnt = 0; softHeadCnt < Common.COUNT_SHEARING; softHeadCnt++) 
			{
				HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
				headLeg.Layer = layer;
				headLeg.isFront = isFront;
				headLeg.yarn = yarn;
				headLeg.isTransParent = info.transparent;
				headLeg.ratio = curState.runin;
				headLeg.isLoop = curState.isLoop;
				headLeg.isShearing = curState.isShearing;
				headLeg.shearing_Head_Number = softHeadCnt;
				if (layer < pileBarCount) 
					headLeg.isPile = true;

				// Head type: when x2 > x1 the head is R if x2 is past the next course's x1, else
				// O. When x2 < x1 it is L if x2 is short of the next x1, else O. Equal x1 and x2
				// leave the prefab's value. Example: x1 1, x2 3, next x1 2 gives R_HEAD.
				if (curState.x2 > curState.x1) 
				{
					if (curState.x2 > nextState.x1) 
					{
						headLeg.ht = HEAD_TYPE.R_HEAD;
					} 
					else 
					{
						headLeg.ht = HEAD_TYPE.O_HEAD;
					}
				} 
				else if (curState.x2 < curState.x1) 
				{
					if (curState.x2 < nextState.x1) 
					{
						headLeg.ht = HEAD_TYPE.L_HEAD;
					} 
					else 
					{
						headLeg.ht = HEAD_TYPE.O_HEAD;
					}
				}
				octopus.ListOfHead.Add (headLeg);
				headLeg.transform.parent = octopus.transform;
				curOctopus.m_nHeadCount++;
			}
		}
		else 
		{
			HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
			headLeg.Layer = layer;
			headLeg.isFront = isFront;
			headLeg.yarn = yarn;
			headLeg.isTransParent = info.transparent;
			headLeg.ratio = curState.runin;
			headLeg.isLoop = curState.isLoop;
			headLeg.isShearing = curState.isShearing;
			if (layer < pileBarCount) 
				headLeg.isPile = true;

			if (curState.x2 > curState.x1) 
			{
				if (curState.x2 > nextState.x1) 
				{
					headLeg.ht = HEAD_TYPE.R_HEAD;
				} 
				else 
				{
					headLeg.ht = HEAD_TYPE.O_HEAD;
				}
			} 
			else if (curState.x2 < curState.x1) 
			{
				if (curState.x2 < nextState.x1) 
				{
					headLeg.ht = HEAD_TYPE.L_HEAD;
				} 
				else 
				{
					headLeg.ht = HEAD_TYPE.O_HEAD;
				}
			}
			octopus.ListOfHead.Add (headLeg);
			headLeg.transform.parent = octopus.transform;
			curOctopus.m_nHeadCount++;
		}

		// Layer 0 gets a bottom leg, with the force variant when the next course is marked
		// isForce. Its type is RL if x2 is past the next x1, LR if short of it, and otherwise RR
		// when x2 < x1, else LL.
		if (layer == 0) 
		{
			LEG lowerLeg = GameObject.Instantiate<LEG> (this.legPrefab);
			lowerLeg.Layer = layer;
			lowerLeg.yarn = yarn;
			lowerLeg.isTransParent = info.transparent;
			lowerLeg.isTreated = false;
			lowerLeg.link = linkPoint;
			if (layer < pileBarCount) 
				lowerLeg.isPile = true;

			if (nextState.isForce)
				lowerLeg.ls = LEG_STATE.BOTTOM_LEG_FORCE;				
			else 
				lowerLeg.ls = LEG_STATE.BOTTOM_LEG;

			if (curState.x2 > nextState.x1)
				lowerLeg.lt = LEG_TYPE.RL_LEG;
			else if (curState.x2 < nextState.x1)
				lowerLeg.lt = LEG_TYPE.LR_LEG;
			else if (curState.x2 < curState.x1)
				lowerLeg.lt = LEG_TYPE.RR_LEG;
			else
				lowerLeg.lt = LEG_TYPE.LL_LEG;
			lowerLeg.ratio = curState.runin;
			octopus.ListOfLeg.Add (lowerLeg);
			lowerLeg.transform.parent = octopus.transform;
			curOctopus.m_nLegCount++;
		}
		else if (layer == nextHeight - 1) 
		{
			LEG upperLeg = GameObject.Instantiate<LEG> (this.legPrefab);
			if (layer < pileBarCount) 
				upperLeg.isPile = true;

			upperLeg.Layer = layer;
			upperLeg.yarn = yarn;
			upperLeg.isTransParent = info.transparent;
			upperLeg.isTreated = false;
			upperLeg.link = linkPoint;

			if (nextState.isForce)
				upperLeg.ls = LEG_STATE.TOP_LEG_FORCE;
			else 
				upperLeg.ls = LEG_STATE.TOP_LEG;
			
			if (curState.x2 > nextState.x1)
				upperLeg.lt = LEG_TYPE.RL_LEG;
			else if (curState.x2 < nextState.x1)
				upperLeg.lt = LEG_TYPE.LR_LEG;
			else if (curState.x2 < curState.x1)
				upperLeg.lt = LEG_TYPE.RR_LEG;
			else
				upperLeg.lt = LEG_TYPE.LL_LEG;
			upperLeg.ratio = curState.runin;
			octopus.ListOfLeg.Add (upperLeg);
			upperLeg.transform.parent = octopus.transform;
			curOctopus.m_nLegCount++;
		}
		else 
		{
			// The long leg is used only when every course strictly between course_index and the
			// next swing is raised. With nextLong 1 there are no such courses, so bRaised stays
			// true.
			bool bRaised = true;
			for (int i = course_index + 1; i < course_index + nextLong; i++) 
			{
				//OnTheFly 상태가 아니면 넘어간다. on the fly = raise 상태, off the fly = normal 상태
				if (!curChainlink.GetCourseClamp (i).isRaise) 
				{
					bRaised = false;
					break;
				}
			}
			if (bRaised) 
			{
				//Raise state
				octopus.bRaised = true;
				LEG upperLeg = GameObject.Instantiate<LEG> (this.legPrefab);
				if (layer < pileBarCount) 
					upperLeg.isPile = true;

				upperLeg.Layer = -4;
				upperLeg.yarn = yarn;
				upperLeg.isTransParent = info.transparent;
				upperLeg.isTreated = false;
				upperLeg.link = linkPoint;
				if (nextState.isForce)
					upperLeg.ls = LEG_STATE.TOP_LEG_FORCE;
				else 
					upperLeg.ls = LEG_STATE.TOP_LEG;

				if (curState.x2 > nextState.x1)
					upperLeg.lt = LEG_TYPE.RL_LEG;
				else if (curState.x2 < nextState.x1)
					upperLeg.lt = LEG_TYPE.LR_LEG;
				else if (curState.x2 < curState.x1)
					upperLeg.lt = LEG_TYPE.RR_LEG;
				else
					upperLeg.lt = LEG_TYPE.LL_LEG;
				upperLeg.ratio = curState.runin;
				octopus.ListOfLeg.Add (upperLeg);
				upperLeg.transform.parent = octopus.transform;
				curOctopus.m_nLegCount++;
			}
			else 
			{
				// When not all courses are raised, walks forward from course_index. Each step
				// makes one SLEG that spans the following run of raised straight courses, then
				// jumps c past that run.
				for (int c = 0; c < context.nHeight; c++) 
				{
					//현재 상태
					Course curLongState = curChainlink.GetCourseClamp (c + course_index);
					// The first step is the lap course itself. Later steps end at the first course
					// that swings.
					if (c != 0) 
					{
						if (curLongState.x1 != curLongState.x2) 
						{
							break;
						}
					}
					int _nextLong = 0;
					_nextLong = course_index + c + 1;
					// Advances while courses stay raised and straight. For example, with
					// course_index 4, c 0 and courses 5 and 6 raised and straight, course 7 stops
					// the scan, so _nextLong is 7.
					for (; _nextLong < course_index + context.nHeight; _nextLong++) 
					{
						checkLongState = curChainlink.GetCourseClamp (_nextLong);
						if (!checkLongState.isRaise || checkLongState.x1 != checkLongState.x2) 
						{
							break;
						}
					}
					// 이전 상태
					Course prevcState = curChainlink.GetCourseClamp (course_index + c - 1);
					// 이번상태
					Course curcState = curChainlink.GetCourseClamp (course_index + c);
					// 다음상태
					Course nextLnState = curChainlink.GetCourseClamp (_nextLong);
					// 다음을 체크
					Course checkLnState = curChainlink.GetCourseClamp (_nextLong + 1);

					int prev_X2 = prevcState.x2 + x + xStart;
					int prev_X1 = prevcState.x1 + x + xStart;
					int cur_X2 = curcState.x2 + x + xStart;
					int cur_X1 = curcState.x1 + x + xStart;
					int next_X2 = nextLnState.x2 + x + xStart;
					int next_X1 = nextLnState.x1 + x + xStart;
					int check_X2 = checkLnState.x2 + x + xStart;
					int check_X1 = checkLnState.x1 + x + xStart;

				
					if (prev_X1 > prev_X2) 
					{
						prev_X1--;
					}
					if (prev_X2 > prev_X1) 
					{
						prev_X2--;
					}
					if (cur_X1 > cur_X2) 
					{
						cur_X1--;
					}
					if (cur_X2 > cur_X1) 
					{
						cur_X2--;
					}
					if (next_X1 > next_X2) 
					{
						next_X1--;
					}
					if (next_X2 > next_X1) 
					{
						next_X2--;
					}
					if (check_X1 > check_X2) 
					{
						check_X1--;
					}
					if (check_X2 > check_X1) 
					{
						check_X2--;
					}

					POINT _joinedPoint = curOctopus.ClipXY (cur_X1, course_index + c);
					POINT _linkPoint;
					_linkPoint.x = _joinedPoint.x + (next_X1 - cur_X1);
					// The vertical link length equals the run just measured. In the example above
					// it is 7 - 4 = 3 rows.
					_linkPoint.y = _joinedPoint.y + (_nextLong - (course_index + c));
				
					Octopus _octopus = curOctopus.GetOctopus (_joinedPoint.x, _joinedPoint.y);
					_octopus.posX = _joinedPoint.x * context.realDistX;
					_octopus.posY = _joinedPoint.y * context.realDistY;

					if (layer < pileBarCount) 
					{
						OctopusData octoData = new OctopusData ();
						octoData.Layer = layer;
						octoData.curKeyX = joinedPoint.x;
						octoData.curKeyY = joinedPoint.y;

						int nextOctopusKey_X = this.GetNextOctopusKeyX (nextState.x1, nextState.x2, x, xStart);
						int nextOctopusKey_Y = course_index + 1;
						octoData.nextKeyX = nextOctopusKey_X;
						octoData.nextKeyY = nextOctopusKey_Y;

						_octopus.datas.Add (octoData);
					}
					_octopus.used = true;

					//init sleg
					SLEG slegLeg = GameObject.Instantiate<SLEG> (this.slegPrefab);
					if (layer < pileBarCount) 
						slegLeg.isPile = true;
					slegLeg.Layer = layer;
					slegLeg.yarn = yarn;
					slegLeg.isTransParent = info.transparent;
					slegLeg.link = _linkPoint;
					// A one-course span is an ordinary stitch leg. A longer span becomes a top
					// leg, forced when the course right after the start is marked isForce.
					if (_nextLong == course_index + c + 1) 
					{
						slegLeg.ls = LEG_STATE.NORMAL_LEG;
					}
					else 
					{
						if (curChainlink.GetCourseClamp (course_index + c + 1).isForce) 
							slegLeg.ls = LEG_STATE.TOP_LEG_FORCE;
						else 
							slegLeg.ls = LEG_STATE.TOP_LEG;
					}

					if (straight) 
					{
						slegLeg.slt1 = SLEG_TYPE.C_SLEG;
						slegLeg.slt2 = SLEG_TYPE.C_SLEG;
					}
					else 
					{
						// Side choice uses the same comparisons as InitChainLinear, but the tie
						// default is reset to right on every step.
						var isR_Sleg = true;
						//long의 타입 확인
						if (curcState.x1 > prevcState.x2) 
						{
							slegLeg.slt1 = SLEG_TYPE.R_SLEG;
						} 
						else if (curcState.x1 < prevcState.x2) 
						{
							slegLeg.slt1 = SLEG_TYPE.L_SLEG;
						} 
						else 
						{
							if (isR_Sleg) 
							{
								slegLeg.slt1 = SLEG_TYPE.R_SLEG;
							} 
							else 
							{
								slegLeg.slt1 = SLEG_TYPE.L_SLEG;
							}
						}
						//체크 라인
						if (nextLnState.x1 > curcState.x2) 
						{
							slegLeg.slt2 = SLEG_TYPE.R_SLEG;
							isR_Sleg = true;
						} 
						else if (nextLnState.x1 < curcState.x2) 
						{
							slegLeg.slt2 = SLEG_TYPE.L_SLEG;
							isR_Sleg = false;
						} 
						else 
						{
							if (isR_Sleg) 
							{
								slegLeg.slt2 = SLEG_TYPE.R_SLEG;
							} 
							else 
							{
								slegLeg.slt2 = SLEG_TYPE.L_SLEG;
							}
						}
						// A course that swings overrides either end with LL_SLEG, whatever side
						// was chosen above.
						if (curcState.x2 != curcState.x1) 
							slegLeg.slt1 = SLEG_TYPE.LL_SLEG;
						if (nextLnState.x1 != nextLnState.x2) 
							slegLeg.slt2 = SLEG_TYPE.LL_SLEG;
					}
					slegLeg.ratio = curState.runin;
					_octopus.ListOfSLeg.Add (slegLeg);
					slegLeg.transform.parent = _octopus.transform;
					curOctopus.m_nSLegCount++;
					// The loop's c++ then lands on _nextLong. In the example, c becomes 2 and the
					// next step reads course 4+3 = 7.
					c = _nextLong - course_index - 1;
				}
			}
		}
	}

	/// <summary>
	/// Handles a lap at course_index followed by another lap. It places one cell per needle crossed
	/// by the swing, each with head or heads and a leg linking to its horizontal neighbour. A final
	/// cell at the swing's end gets heads and a leg linking up to the next course.
	/// </summary>
	void InitChainNormalAndNormal(Project project, BarFace barFace, int layer, Bar curBar, int x, Threading info, int course_index, bool straight, bool isPile)
	{
		Yarn yarn = null;
		if (info.yarnIndex >= 0 && info.yarnIndex < project.yarns.yarnList.Count) 
		{
			yarn = project.yarns.yarnList [info.yarnIndex];
		}
		Chainlink curChainlink = project.chainlinks.list_Chainlink [curBar.chainlink];
		OctopusSet curOctopus = GetOctopusSet (barFace);

		// 일반 stitch의 상황
		Course curcState = curChainlink.GetCourseClamp (course_index);
		Course nextLnState = curChainlink.GetCourseClamp (course_index + 1);

		// 패턴 시작 index값
		int xStart = curBar.xStart;

		int joined_X1 = curcState.x1 + x + xStart;
		int joined_X2 = curcState.x2 + x + xStart;

		var isFront = true;
		if (barFace == BarFace.FaceBack) 
			isFront = false;

		// 패턴 계산 -> Join 지점이 다를 수 있기에 X1, X2로 지정.
		if (joined_X1 > joined_X2) 
			joined_X1--;
		if (joined_X2 > joined_X1) 
			joined_X2--;
		
		// A rightward swing visits joined_X1 up to joined_X2-1, each linking one column right. For
		// example, (3,6) builds cells 3, 4 and 5, linked to 4, 5 and 6.
		if (joined_X2 > joined_X1)
		{
			for (int i = joined_X1; i < joined_X2; i++) 
			{
				POINT joinedPoint = curOctopus.ClipXY (i, course_index);
				POINT linkPoint;
				linkPoint.x = joinedPoint.x + 1;
				linkPoint.y = joinedPoint.y;
			
				Octopus octopus = curOctopus.GetOctopus (joinedPoint.x, joinedPoint.y);
				octopus.posX = joinedPoint.x * context.realDistX;
				octopus.posY = joinedPoint.y * context.realDistY;

				if (layer < pileBarCount) 
				{
					OctopusData octoData = new OctopusData ();
					octoData.Layer = layer;
					octoData.curKeyX = joinedPoint.x;
					octoData.curKeyY = joinedPoint.y;

					int nextOctopusKey_X = this.GetNextOctopusKeyX (nextLnState.x1, nextLnState.x2, x, xStart);
					int nextOctopusKey_Y = course_index + 1;
					octoData.nextKeyX = nextOctopusKey_X;
					octoData.nextKeyY = nextOctopusKey_Y;

					octopus.datas.Add (octoData);
				}
				octopus.used = true;
				octopus.hasHead = true;

				if (curcState.isShearing) 
				{
					for (int softHeadCnt = 0; softHeadCnt < Common.COUNT_SHEARING; softHeadCnt++) 
					{
						HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
						headLeg.isFront = isFront;
						headLeg.Layer = layer;
						headLeg.yarn = yarn;
						headLeg.isTransParent = info.transparent;
						headLeg.ratio = curcState.runin;
						headLeg.isLoop = curcState.isLoop;
						headLeg.isShearing = curcState.isShearing;
						headLeg.shearing_Head_Number = softHeadCnt;

						if (layer < pileBarCount) 
							headLeg.isPile = true;

						// Same head-type rule as the lap-then-straight builder. Here the else
						// branch tests x1 > x2, which is the same case as x2 < x1.
						if (curcState.x2 > curcState.x1) 
						{
							if (curcState.x2 > nextLnState.x1) 
							{
								headLeg.ht = HEAD_TYPE.R_HEAD;
							} 
							else 
							{
								headLeg.ht = HEAD_TYPE.O_HEAD;
							}
						} 
						else  if (curcState.x1 > curcState.x2) 
						{
							if (curcState.x2 < nextLnState.x1)
							{
								headLeg.ht = HEAD_TYPE.L_HEAD;
							} 
							else 
							{
								headLeg.ht = HEAD_TYPE.O_HEAD;
							}
						}
						octopus.ListOfHead.Add (headLeg);
						headLeg.transform.parent = octopus.transform;
						curOctopus.m_nHeadCount++;
					}
				} 
				else 
				{
					HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
					headLeg.isFront = isFront;
					headLeg.Layer = layer;
					headLeg.yarn = yarn;
					headLeg.isTransParent = info.transparent;
					headLeg.ratio = curcState.runin;
					headLeg.isLoop = curcState.isLoop;
					headLeg.isShearing = curcState.isShearing;
					if (layer < pileBarCount) 
						headLeg.isPile = true;

					if (curcState.x2 > curcState.x1) 
					{
						if (curcState.x2 > nextLnState.x1) 
						{
							headLeg.ht = HEAD_TYPE.R_HEAD;
						} 
						else 
						{
							headLeg.ht = HEAD_TYPE.O_HEAD;
						}
					} 
					else if (curcState.x1 > curcState.x2) 
					{
						if (curcState.x2 < nextLnState.x1) 
						{
							headLeg.ht = HEAD_TYPE.L_HEAD;
						} 
						else 
						{
							headLeg.ht = HEAD_TYPE.O_HEAD;
						}
					}
					octopus.ListOfHead.Add (headLeg);
					headLeg.transform.parent = octopus.transform;
					curOctopus.m_nHeadCount++;
				}

				// With side treatment active, pile layers get one leg per yarn filament.
				if (TREATMENT.sideState != TREATMENT.TREATEMENT_SIDE.none && layer < pileBarCount) 
				{
					// yarn is non-null here, because InitOctopusData only dispatches needles whose
					// yarnIndex falls inside the yarn list.
					for (int fil = 0; fil < yarn.filaments; fil++) 
					{
						LEG lowLeg = GameObject.Instantiate<LEG> (this.legPrefab);
						lowLeg.isPile = true;

						lowLeg.Layer = layer;
						lowLeg.yarn = yarn;
						lowLeg.isTransParent = info.transparent;
						lowLeg.isTreated = false;
						lowLeg.link = linkPoint;
						lowLeg.ls = LEG_STATE.NORMAL_LEG;
						lowLeg.ratio = curcState.runin;

						if (curcState.x2 > nextLnState.x1)
							lowLeg.lt = LEG_TYPE.RL_LEG;
						else if (curcState.x2 < nextLnState.x1)
							lowLeg.lt = LEG_TYPE.LR_LEG;
						else if (curcState.x2 < curcState.x1)
							lowLeg.lt = LEG_TYPE.RR_LEG;
						else
							lowLeg.lt = LEG_TYPE.LL_LEG;

						octopus.ListOfLeg.Add (lowLeg);
						lowLeg.transform.parent = octopus.transform;
						curOctopus.m_nLegCount++;
					}
				} 
				else 
				{
					LEG lowLeg = GameObject.Instantiate<LEG> (this.legPrefab);
					if (layer < pileBarCount) 
						lowLeg.isPile = true;

					lowLeg.Layer = layer;
					lowLeg.yarn = yarn;
					lowLeg.isTransParent = info.transparent;
					lowLeg.isTreated = false;
					lowLeg.link = linkPoint;
					lowLeg.ls = LEG_STATE.NORMAL_LEG;
					lowLeg.ratio = curcState.runin;

					if (curcState.x2 > nextLnState.x1)
						lowLeg.lt = LEG_TYPE.RL_LEG;
					else if (curcState.x2 < nextLnState.x1)
						lowLeg.lt = LEG_TYPE.LR_LEG;
					else if (curcState.x2 < curcState.x1)
						lowLeg.lt = LEG_TYPE.RR_LEG;
					else
						lowLeg.lt = LEG_TYPE.LL_LEG;

					octopus.ListOfLeg.Add (lowLeg);
					lowLeg.transform.parent = octopus.transform;
					curOctopus.m_nLegCount++;
				}
			}
		}
		else if (joined_X1 > joined_X2) 
		{
			// A leftward swing mirrors the loop above: it runs from joined_X1 down to joined_X2+1,
			// and each cell links one column left.
			for (int i = joined_X1; i > joined_X2; i--) 
			{
				POINT joinedPoint = curOctopus.ClipXY (i, course_index);
				POINT linkPoint;
				linkPoint.x = joinedPoint.x - 1;
				linkPoint.y = joinedPoint.y;

				Octopus octopus = curOctopus.GetOctopus (joinedPoint.x, joinedPoint.y);
				octopus.posX = joinedPoint.x * context.realDistX;
				octopus.posY = joinedPoint.y * context.realDistY;

				if (layer < pileBarCount) 
				{
					OctopusData octoData = new OctopusData ();
					octoData.Layer = layer;
					octoData.curKeyX = joinedPoint.x;
					octoData.curKeyY = joinedPoint.y;

					int nextOctopusKey_X = this.GetNextOctopusKeyX (nextLnState.x1, nextLnState.x2, x, xStart);
					int nextOctopusKey_Y = course_index + 1;
					octoData.nextKeyX = nextOctopusKey_X;
					octoData.nextKeyY = nextOctopusKey_Y;

					octopus.datas.Add (octoData);
				}
				octopus.used = true;
				octopus.hasHead = true;

				if (curcState.isShearing) 
				{
					for (int softHeadCnt = 0; softHeadCnt < Common.COUNT_SHEARING; softHeadCnt++) 
					{
						HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
						headLeg.isFront = isFront;
						headLeg.Layer = layer;
						headLeg.yarn = yarn;
						headLeg.isTransParent = info.transparent;
						headLeg.ratio = curcState.runin;
						headLeg.isLoop = curcState.isLoop;
						headLeg.isShearing = curcState.isShearing;
						headLeg.shearing_Head_Number = softHeadCnt;
						if (layer < pileBarCount) 
							headLeg.isPile = true;

						if (curcState.x2 > curcState.x1) 
						{
							if (curcState.x2 > nextLnState.x1) 
							{
								headLeg.ht = HEAD_TYPE.R_HEAD;
							} 
							else 
							{
								headLeg.ht = HEAD_TYPE.O_HEAD;
							}
						} 
						else if (curcState.x1 > curcState.x2)
						{
							if (curcState.x2 < nextLnState.x1) 
							{
								headLeg.ht = HEAD_TYPE.L_HEAD;
							} 
							else 
							{
								headLeg.ht = HEAD_TYPE.O_HEAD;
							}
						}
						octopus.ListOfHead.Add (headLeg);
						headLeg.transform.parent = octopus.transform;
						curOctopus.m_nHeadCount++;
					}
				} 
				else 
				{
					HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
					headLeg.isFront = isFront;
					headLeg.Layer = layer;
					headLeg.yarn = yarn;
					headLeg.isTransParent = info.transparent;
					headLeg.ratio = curcState.runin;
					headLeg.isLoop = curcState.isLoop;
					headLeg.isShearing = curcState.isShearing;
					if (layer < pileBarCount) 
						headLeg.isPile = true;

					if (curcState.x2 > curcState.x1) 
					{
						if (curcState.x2 > nextLnState.x1) 
						{
							headLeg.ht = HEAD_TYPE.R_HEAD;
						} 
						else 
						{
							headLeg.ht = HEAD_TYPE.O_HEAD;
						}
					} 
					else if (curcState.x1 > curcState.x2) 
					{
						if (curcState.x2 < nextLnState.x1) 
						{
							headLeg.ht = HEAD_TYPE.L_HEAD;
						} 
						else 
						{
							headLeg.ht = HEAD_TYPE.O_HEAD;
						}
					}
					octopus.ListOfHead.Add (headLeg);
					headLeg.transform.parent = octopus.transform;
					curOctopus.m_nHeadCount++;
				}

				if (TREATMENT.sideState != TREATMENT.TREATEMENT_SIDE.none && layer < pileBarCount) 
				{
					for (int fil = 0; fil < yarn.filaments; fil++) 
					{
						LEG lowLeg = GameObject.Instantiate<LEG> (this.legPrefab);
						lowLeg.isPile = true;

						lowLeg.Layer = layer;
						lowLeg.yarn = yarn;
						lowLeg.isTransParent = info.transparent;
						lowLeg.isTreated = false;
						lowLeg.link = linkPoint;
						lowLeg.ratio = curcState.runin;
						lowLeg.ls = LEG_STATE.NORMAL_LEG;

						if (curcState.x2 > nextLnState.x1)
							lowLeg.lt = LEG_TYPE.RL_LEG;
						else if (curcState.x2 < nextLnState.x1)
							lowLeg.lt = LEG_TYPE.LR_LEG;
						else if (curcState.x2 < curcState.x1)
							lowLeg.lt = LEG_TYPE.RR_LEG;
						else
							lowLeg.lt = LEG_TYPE.LL_LEG;

						octopus.ListOfLeg.Add (lowLeg);
						lowLeg.transform.parent = octopus.transform;
						curOctopus.m_nLegCount++;
					}
				} 
				else 
				{
					LEG lowLeg = GameObject.Instantiate<LEG> (this.legPrefab);
					if (layer < pileBarCount) 
						lowLeg.isPile = true;

					lowLeg.Layer = layer;
					lowLeg.yarn = yarn;
					lowLeg.isTransParent = info.transparent;
					lowLeg.isTreated = false;
					lowLeg.link = linkPoint;
					lowLeg.ratio = curcState.runin;
					lowLeg.ls = LEG_STATE.NORMAL_LEG;

					if (curcState.x2 > nextLnState.x1)
						lowLeg.lt = LEG_TYPE.RL_LEG;
					else if (curcState.x2 < nextLnState.x1)
						lowLeg.lt = LEG_TYPE.LR_LEG;
					else if (curcState.x2 < curcState.x1)
						lowLeg.lt = LEG_TYPE.RR_LEG;
					else
						lowLeg.lt = LEG_TYPE.LL_LEG;

					octopus.ListOfLeg.Add (lowLeg);
					lowLeg.transform.parent = octopus.transform;
					curOctopus.m_nLegCount++;
				}
			}
		}

		// X 연산
		int nextState_X1 = nextLnState.x1 + x + xStart;
		int nextState_X2 = nextLnState.x2 + x + xStart;

		if (nextState_X1 > nextState_X2) 
			nextState_X1--;
		if (nextState_X2 > nextState_X1)				
			nextState_X2--;
		// The end cell sits at joined_X2, which both loops stop short of. Its link moves to the
		// next course's adjusted x1 one row up, so this cell is built even when no loop ran.
		POINT _joinedPoint = curOctopus.ClipXY (joined_X2, course_index);
		POINT _linkPoint;
		_linkPoint.x = _joinedPoint.x + (nextState_X1 - joined_X2);
		_linkPoint.y = _joinedPoint.y + 1;

		Octopus octopus_ = curOctopus.GetOctopus (_joinedPoint.x, _joinedPoint.y);
		octopus_.posX = _joinedPoint.x * context.realDistX;
		octopus_.posY = _joinedPoint.y * context.realDistY;

		if (layer < pileBarCount) 
		{
			OctopusData octoData = new OctopusData ();
			octoData.Layer = layer;
			octoData.curKeyX = _joinedPoint.x;
			octoData.curKeyY = _joinedPoint.y;

			int nextOctopusKey_X = this.GetNextOctopusKeyX (nextLnState.x1, nextLnState.x2, x, xStart);
			int nextOctopusKey_Y = course_index + 1;
			octoData.nextKeyX = nextOctopusKey_X;
			octoData.nextKeyY = nextOctopusKey_Y;

			octopus_.datas.Add (octoData);
		}
		octopus_.used = true;
		octopus_.hasHead = true;

		if (curcState.isShearing) 
		{
			for (int softHeadCnt = 0; softHeadCnt < Common.COUNT_SHEARING; softHeadCnt++) 
			{
				HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
				headLeg.isFront = isFront;
				headLeg.Layer = layer;
				headLeg.isTransParent = info.transparent;
				headLeg.ratio = curcState.runin;
				headLeg.yarn = yarn;
				headLeg.isLoop = curcState.isLoop;
				headLeg.isShearing = curcState.isShearing;
				headLeg.shearing_Head_Number = softHeadCnt;
				if (layer < pileBarCount) 
					headLeg.isPile = true;

				if (curcState.x2 > curcState.x1) 
				{
					if (curcState.x2 > nextLnState.x1) 
					{
						headLeg.ht = HEAD_TYPE.R_HEAD;
					} 
					else 
					{
						headLeg.ht = HEAD_TYPE.O_HEAD;
					}
				}
				else if (curcState.x2 < curcState.x1)
				{
					if (curcState.x2 < nextLnState.x1) 
					{
						headLeg.ht = HEAD_TYPE.L_HEAD;
					} 
					else 
					{
						headLeg.ht = HEAD_TYPE.O_HEAD;
					}
				}
				octopus_.ListOfHead.Add (headLeg);
				headLeg.transform.parent = octopus_.transform;
				curOctopus.m_nHeadCount++;
			}
		} 
		else 
		{
			HEAD headLeg = GameObject.Instantiate<HEAD> (this.headPrefab);
			headLeg.isFront = isFront;
			headLeg.Layer = layer;
			headLeg.isTransParent = info.transparent;
			headLeg.ratio = curcState.runin;
			headLeg.yarn = yarn;
			headLeg.isLoop = curcState.isLoop;
			headLeg.isShearing = curcState.isShearing;
			if (layer < pileBarCount) 
				headLeg.isPile = true;

			if (curcState.x2 > curcState.x1) 
			{
				if (curcState.x2 > nextLnState.x1) 
				{
					headLeg.ht = HEAD_TYPE.R_HEAD;
				} 
				else 
				{
					headLeg.ht = HEAD_TYPE.O_HEAD;
				}
			}
			else if (curcState.x2 < curcState.x1)
			{
				if (curcState.x2 < nextLnState.x1) 
				{
					headLeg.ht = HEAD_TYPE.L_HEAD;
				} 
				else 
				{
					headLeg.ht = HEAD_TYPE.O_HEAD;
				}
			}
			octopus_.ListOfHead.Add (headLeg);
			headLeg.transform.parent = octopus_.transform;
			curOctopus.m_nHeadCount++;
		}

		// The same filament rule as the crossing cells. With side treatment on, a pile layer gets
		// one up leg per filament; otherwise the cell gets a single leg.
		if (TREATMENT.sideState != TREATMENT.TREATEMENT_SIDE.none && layer < pileBarCount) 
		{
			for (int fil = 0; fil < yarn.filaments; fil++) 
			{
				LEG upperLeg = GameObject.Instantiate<LEG> (this.legPrefab);
				if (layer < pileBarCount) 
					upperLeg.isPile = true;

				upperLeg.Layer = layer;
				upperLeg.yarn = yarn;
				upperLeg.isTransParent = info.transparent;
				upperLeg.ratio = curcState.runin;
				upperLeg.isTreated = false;
				upperLeg.link = _linkPoint;
				upperLeg.ls = LEG_STATE.NORMAL_LEG;

				if (curcState.x2 > nextLnState.x1)
					upperLeg.lt = LEG_TYPE.RL_LEG;
				else if (curcState.x2 < nextLnState.x1)
					upperLeg.lt = LEG_TYPE.LR_LEG;
				else if (curcState.x2 < curcState.x1)
					upperLeg.lt = LEG_TYPE.RR_LEG;
				else
					upperLeg.lt = LEG_TYPE.LL_LEG;

				octopus_.ListOfLeg.Add (upperLeg);
				upperLeg.transform.parent = octopus_.transform;
				curOctopus.m_nLegCount++;
			}
		} 
		else 
		{
			LEG upperLeg = GameObject.Instantiate<LEG> (this.legPrefab);
			if (layer < pileBarCount) 
				upperLeg.isPile = true;
			upperLeg.Layer = layer;
			upperLeg.yarn = yarn;
			upperLeg.isTransParent = info.transparent;
			upperLeg.ratio = curcState.runin;
			upperLeg.isTreated = false;
			upperLeg.link = _linkPoint;
			upperLeg.ls = LEG_STATE.NORMAL_LEG;

			if (curcState.x2 > nextLnState.x1)
				upperLeg.lt = LEG_TYPE.RL_LEG;
			else if (curcState.x2 < nextLnState.x1)
				upperLeg.lt = LEG_TYPE.LR_LEG;
			else if (curcState.x2 < curcState.x1)
				upperLeg.lt = LEG_TYPE.RR_LEG;
			else
				upperLeg.lt = LEG_TYPE.LL_LEG;

			octopus_.ListOfLeg.Add (upperLeg);
			upperLeg.transform.parent = octopus_.transform;
			curOctopus.m_nLegCount++;
		}
	}

	/// <summary>
	/// Returns the adjusted x2 column used as the next key. For example, x1 2, x2 4, x 0 and xStart
	/// 0 give checkX2 4, which exceeds checkX1 2 and becomes 3.
	/// </summary>
	int GetNextOctopusKeyX (int x1, int x2, int x, int xStart)
	{
		int checkX2 = x2 + x + xStart;
		int checkX1 = x1 + x + xStart;

		if (checkX2 > checkX1) 
		{
			checkX2--;
		}

		if (checkX1 > checkX2) 
		{
			checkX1--;
		}

		return checkX2;
	}

	/// <summary>
	/// Runs the MLEG setup, then 32 relaxation sweeps over every cell, then the head-width pass.
	/// Only used cells move, and each sweep sees the positions left by the one before.
	/// </summary>
	void Optimize (BarFace barFace)
	{
		Before_Optimize (barFace);

		OctopusSet curOctopus = GetOctopusSet (barFace);
		int width = context.arrWidth [(int)barFace];
		int height = context.nHeight;

		// Each step maps to one cell, with x changing fastest. For example, width 10 and height 4
		// give 1280 steps, and step 45 is x 5, y 4 % 4 = 0.
		for (int i = 32 , step = 0; step < width * height * i; step++)
		{
			int x = step % width;
			int y = ((step / width) % height);

			Octopus octopus = curOctopus.GetOctopus (x, y);
			if (octopus.used) 
			{
				Octopus rightOctopus = null;
				float rightPosX = 0;
				float leftPosX = 0;
				// Finds the nearest used cell to the right in the same row, looking up to width
				// columns away. FindRealPosX gets the column index so it can place the found cell.
				for (int right = 1; right <= width; right++) 
				{
					rightOctopus = curOctopus.GetOctopus (x + right, y);
					if (rightOctopus.used) 
					{
						rightPosX = curOctopus.FindRealPosX (rightOctopus, x + right);
						break;
					} 
					else 
					{
						rightOctopus = null;
					}
				}

				Octopus leftOctopus = null;
				for (int left = 1; left <= width; left++) 
				{
					leftOctopus = curOctopus.GetOctopus (x - left, y);
					if (leftOctopus.used) 
					{
						leftPosX = curOctopus.FindRealPosX (leftOctopus, x - left);
						break;
					} 
					else 
					{
						leftOctopus = null;
					}
				}

				// Target position between neighbours, as computed by the set from the guidebar.
				float midPos = curOctopus.FindMidPoint_X (octopus, x, y ,project.guidebar);
				if (this.context.span_effect)
				{
					float multiMidPos = curOctopus.FindMidPoint_Y (octopus, x, y , project.guidebar);
					// posY shifts by the gap between the vertical target and the cell's current
					// real Y.
					octopus.posY = octopus.posY + (multiMidPos - curOctopus.FindRealPosY (octopus, y));
				}
					
				// These are 0/1 flags. used is always 1 here, since only used cells reach this
				// block.
				int rUsed = 0; 
				int lUsed = 0; 
				int used = 0;

				if (rightOctopus != null && rightOctopus.used) rUsed++;
				if (leftOctopus != null && leftOctopus.used) lUsed++;
				if (octopus.used) used++;

				// Each update adds (target - current real X) to posX, so the cell's real X lands
				// on the target. With both neighbours found, the target is the midpoint.
				if (used == 1 && rUsed == 1 && lUsed == 1) 
				{
					octopus.posX = octopus.posX + (midPos - curOctopus.FindRealPosX (octopus, x));
				}
				else if (used == 1 && rUsed == 1) 
				{
					// Only a right neighbour was found, so leftPosX still holds 0. The cell then
					// moves to leftPosX only when midPos is below zero.
					if (leftPosX > midPos) 
					{
						octopus.posX = octopus.posX + (leftPosX - curOctopus.FindRealPosX (octopus, x));
					}
					else 
					{
						octopus.posX = octopus.posX + (midPos - curOctopus.FindRealPosX (octopus, x));
					}
				}
				else if (used == 1 && lUsed == 1) 
				{
					// Only a left neighbour was found, so rightPosX still holds 0. The cell moves
					// to rightPosX only when midPos is above zero.
					if (rightPosX < midPos) 
					{
						octopus.posX = octopus.posX + (rightPosX - curOctopus.FindRealPosX (octopus, x));
					}
					else 
					{
						octopus.posX = octopus.posX + (midPos - curOctopus.FindRealPosX (octopus, x));
					}
				}
				else 
				{
					octopus.posX = octopus.posX + (midPos - curOctopus.FindRealPosX (octopus, x));
				}
			}
		}

		After_Optimize (barFace);
	}

	/// <summary>
	/// Three passes over the grid. The first drops the head flag where the cell above is unused.
	/// The second gives every non-normal leg a mirrored MLEG at its far end. The third gives each
	/// long SLEG with sided ends an MLEG at both ends.
	/// </summary>
	void Before_Optimize(BarFace barFace)
	{
		int width = this.context.arrWidth [(int)barFace];
		int height = this.context.nHeight;

		OctopusSet curOctopus = GetOctopusSet (barFace);

		for (int x = 0; x < width; x++) 
		{
			for (int y = 0; y < height; y++) 
			{
				Octopus curOctopus_ = curOctopus.GetOctopus (x, y);
				// The cell keeps its HEAD objects. Only hasHead and the set's head count change.
				if (curOctopus_.used && !curOctopus.GetOctopus (x, y + 1).used) 
				{
					curOctopus_.hasHead = false;
					curOctopus.m_nHeadCount -= curOctopus_.ListOfHead.Count;
				}
			}
		}

		for (int x = 0; x < width; x++) 
		{
			for (int y = 0; y < height; y++) 
			{
				Octopus octopus = curOctopus.GetOctopus (x, y);
				if (octopus.used) 
				{
					for (int i = 0; i < octopus.ListOfLeg.Count; i++) 
					{
						LEG leg = octopus.ListOfLeg [i];
						if (leg.ls != LEG_STATE.NORMAL_LEG) 
						{
							// The raw link may lie outside the grid, so it is clipped first. The
							// MLEG at the far cell points back to (x, y), shifted by the same
							// amount as the clip. For example, raw (12,3) clipped to (2,3) gives
							// an MLEG link of x-10.
							POINT link = curOctopus.ClipXY (leg.link.x, leg.link.y);
							Octopus _octopus = curOctopus.GetOctopus (link.x, link.y);
							MLEG mLeg = new MLEG ();
							mLeg.yarn = leg.yarn;
							mLeg.ls = leg.ls;
							mLeg.ratio = leg.ratio;
							mLeg.link.x = x + link.x - leg.link.x;
							mLeg.link.y = y + link.y - leg.link.y;
							_octopus.ListOfMLeg.Add (mLeg);
							curOctopus.m_nMLegCount++;
						}
					}
				}
			}
		}

		for (int x = 0; x < width; x++) 
		{
			for (int y = 0; y < height; y++) 
			{
				Octopus curOctopus_ = curOctopus.GetOctopus (x, y);
				if (curOctopus_.used) 
				{
					for (int s = 0; s < curOctopus_.ListOfSLeg.Count; s++) 
					{
						Octopus addOctopus1 = null;
						Octopus addOctopus2 = null;
						POINT curPoint;
						POINT linkPoint;

						SLEG sleg = curOctopus_.ListOfSLeg [s];
						// Only SLEGs that span more than one course and have a side at both ends
						// get MLEGs.
						if (sleg.ls != LEG_STATE.NORMAL_LEG && sleg.slt1 != SLEG_TYPE.C_SLEG && sleg.slt2 != SLEG_TYPE.C_SLEG) 
						{
							if (sleg.slt1 == SLEG_TYPE.R_SLEG || sleg.slt2 == SLEG_TYPE.RR_SLEG) // সিঙ্গেল 1/1 R-R 오는 long 일때
							{
								// A right-sided start is attached to the cell one column left of
								// the SLEG's own cell. Otherwise the SLEG's own cell is used.
								addOctopus1 = curOctopus.GetOctopus (x - 1, y);
								curPoint.x = x - 1;
								curPoint.y = y;
							}
							else // 1/1 L-L
							{
								addOctopus1 = curOctopus_;
								curPoint.x = x;
								curPoint.y = y;
							}

							if (sleg.slt2 == SLEG_TYPE.R_SLEG || sleg.slt2 == SLEG_TYPE.RR_SLEG) // R-R
							{
								// A right-sided end links one column left of the SLEG's link
								// point.
								POINT trace = curOctopus.ClipXY (sleg.link.x - 1, sleg.link.y);
								addOctopus2 = curOctopus.GetOctopus (trace);

								linkPoint.x = sleg.link.x - 1;
								linkPoint.y = sleg.link.y;
							}
							else // L-L
							{
								POINT trace = curOctopus.ClipXY (sleg.link.x, sleg.link.y);
								addOctopus2 = curOctopus.GetOctopus (trace);

								linkPoint.x = sleg.link.x;
								linkPoint.y = sleg.link.y;
							}

							MLEG mLeg = new MLEG ();
							POINT trace1 = curOctopus.ClipXY (curPoint.x, curPoint.y);

							mLeg.yarn = sleg.yarn;
							// The link is first set toward linkPoint and the MLEG is added at the
							// start cell. The link is then recomputed toward curPoint and the MLEG
							// is added at the end cell.
							mLeg.link.x = linkPoint.x + trace1.x - curPoint.x;
							mLeg.link.y = linkPoint.y + trace1.y - curPoint.y;
							mLeg.ls = sleg.ls;
							mLeg.ratio = sleg.ratio;

							addOctopus1.ListOfMLeg.Add (mLeg);
							curOctopus.m_nMLegCount++;

							POINT trace2 = curOctopus.ClipXY (linkPoint.x, linkPoint.y);
							mLeg.link.x = curPoint.x + trace2.x - linkPoint.x;
							mLeg.link.y = curPoint.y + trace2.y - linkPoint.y;

							addOctopus2.ListOfMLeg.Add (mLeg);
							curOctopus.m_nMLegCount++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For each used cell with a used cell above, computes head_wideness from the slope between
	/// them and the head types in the upper cell, then clamps it to the range 0 to 1.
	/// </summary>
	void After_Optimize(BarFace barFace)
	{
		int width = this.context.arrWidth[(int)barFace];
		int height = this.context.nHeight;
		
		OctopusSet curOctopus = GetOctopusSet(barFace);

		for (int x = 0; x < width; x++) 
		{
			for (int y = 0; y < height; y++) 
			{
				Octopus curOctopus_ = curOctopus.GetOctopus (x, y);
				Octopus nextOctopus = curOctopus.GetOctopus (x, y + 1);
				if (curOctopus_.used && nextOctopus.used) 
				{
					float distX = Mathf.Abs (curOctopus.FindRealPosX (curOctopus_, x) - curOctopus.FindRealPosX (nextOctopus, x));
					float distY = Mathf.Abs (curOctopus.FindRealPosY (curOctopus_, y) - curOctopus.FindRealPosY (nextOctopus, y + 1));

					float angle = 0f;
					// A vertical pair gets an angle of about π/2 directly, the limit of the
					// arctangent, instead of dividing by zero.
					if (distX == 0)
						angle = 1.570795f;
					else 
						angle = Mathf.Atan (distY / distX);

					if (angle < 0)
						angle *= -1;
					
					// O heads count 1, R heads count 2 and L heads count 0.
					int total = 0;
					for (int i = 0; i < nextOctopus.ListOfHead.Count; ++i) 
					{
						HEAD head = nextOctopus.ListOfHead [i];
						if (head.ht == HEAD_TYPE.O_HEAD) 
						{
							total += 1;
						} 
						else if (head.ht == HEAD_TYPE.R_HEAD) 
						{
							total += 2;
						}
					}
						
					if (curOctopus_.hasHead) 
					{
						if (nextOctopus.ListOfHead.Count > 0) 
						{
							// With n heads the base value is (2n - total)*total/n². It is blended
							// evenly with the angle scaled by π/2, then halved. Example: two O
							// heads at 45 degrees give (4-2)*2/4 = 1, then 0.5*1 + 0.5*0.5 = 0.75,
							// then 0.375.
							curOctopus_.head_wideness = (nextOctopus.ListOfHead.Count * 2 - total) * total / Mathf.Pow (nextOctopus.ListOfHead.Count, 2);
							curOctopus_.head_wideness = 0.5f * curOctopus_.head_wideness + 0.5f * (angle / 1.570795f);
							curOctopus_.head_wideness = curOctopus_.head_wideness * 0.5f;
						} 
						else 
						{
							curOctopus_.head_wideness = 0f;
						}
					}

					// The clamp also applies to cells without a head flag, which keep their
					// earlier head_wideness.
					if (curOctopus_.head_wideness < 0)
						curOctopus_.head_wideness = 0f;
					else if (curOctopus_.head_wideness > 1)
						curOctopus_.head_wideness = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Draws each face built by StartSimulation with its own SimulationRender, matching the project
	/// type.
	/// </summary>
	void Render()
	{
		ProjectType projTp = project.environment.type;

		if (projTp == ProjectType.ProjectTricot)
		{
			SimulationRender simulationRender = new SimulationRender ();
			simulationRender.Draw (frontOctopusSet, context, BarFace.FaceFront);
		} 
		else if (projTp == ProjectType.ProjectDoubleRaschel)  
		{
			SimulationRender simulationRender = new SimulationRender ();
			simulationRender.Draw (frontOctopusSet, context, BarFace.FaceFront);

			SimulationRender simulationRender2 = new SimulationRender ();
			simulationRender2.Draw (backOctopusSet, context, BarFace.FaceBack);
		}
		else if (projTp == ProjectType.ProjectJacquard) 
		{
			SimulationRender simulationRender = new SimulationRender ();
			simulationRender.Draw (backOctopusSet, context, BarFace.FaceBack);

			GameObject jacquard= Instantiate<GameObject>(this.jacquard);
			jacquard.GetComponent<MeshRenderer>().material.mainTexture = (Texture2D)Resources.Load("1");
			// The overlay spans the full back width, twice the offset used to centre the parent.
			// For example, realDistX 20 and width 100 give 20. Its height is course count times
			// realDistY times 0.01, times 6.
			float x = context.realDistX * context.arrWidth[2] * 0.01f;
			float y = context.realDistY * project.environment.course * 0.01f * 6;
			jacquard.transform.localScale = new Vector3 (x, y, 1);
			jacquard.transform.position = this.octopusSetParent.transform.position;
			jacquard.transform.parent = this.octopusSetParent.transform;
		}
	}

	void LoadData (string fileName)
	{
		// DataManager writes the loaded project into the field through the ref argument.
		// StartSimulation then reads it.
		DataManager.LoadData (ref project, "0");
	}

	/// <summary>
	/// Shows or hides only pile LEG and SLEG objects, in both grids; heads are left as they are.
	/// Both set fields must be assigned, even for single-face projects.
	/// </summary>
	public void Show_PileLeg(bool isShow)
	{
		for (int i = 0; i < frontOctopusSet.octopusList.Count; ++i) 
		{
			Octopus octopus = frontOctopusSet.octopusList [i];
			for (int j = 0; j < octopus.ListOfLeg.Count; ++j) 
			{
				if (octopus.ListOfLeg [j].isPile) 
				{
					octopus.ListOfLeg [j].gameObject.SetActive (isShow);
				}
			}

			for (int j = 0; j < octopus.ListOfSLeg.Count; ++j) 
			{
				if (octopus.ListOfSLeg [j].isPile) 
				{
					octopus.ListOfSLeg [j].gameObject.SetActive (isShow);
				}
			}
		}

		for (int i = 0; i < backOctopusSet.octopusList.Count; ++i) 
		{
			Octopus octopus = backOctopusSet.octopusList [i];
			for (int j = 0; j < octopus.ListOfLeg.Count; ++j) 
			{
				if (octopus.ListOfLeg [j].isPile) 
				{
					octopus.ListOfLeg [j].gameObject.SetActive (isShow);
				}
			}

			for (int j = 0; j < octopus.ListOfSLeg.Count; ++j) 
			{
				if (octopus.ListOfSLeg [j].isPile) 
				{
					octopus.ListOfSLeg [j].gameObject.SetActive (isShow);
				}
			}
		}
	}

	/// <summary>
	/// Clears the guidebar and both grids but leaves context and the bar counts. A new
	/// StartSimulation replaces context.
	/// </summary>
	public void Clear()
	{
		this.project.guidebar.Clear ();
		this.frontOctopusSet.Clear ();
		this.backOctopusSet.Clear ();
	}
}
