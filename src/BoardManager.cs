/*
 * Builds a hexagonal step-sequencer board and drives a ChucK sample loop from it. Start first
 * places 90 ring cells in cube coordinates within radius 5 and six wedge-shaped center pieces at
 * the origin. It then has every cell collect its neighbors by name lookup, and labels each cell
 * with a track and a step for both sides, filling board. Next it starts a ChucK loop that counts
 * 16 steps and plays a sample for each raised flag, and mirrors that step counter into C#. Each
 * frame, Update moves the highlight to the current step's six cells and writes the flags for the
 * next step from those cells' states.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class BoardManager : MonoBehaviour
{
    /// <summary>
    /// Resolved in Start by finding the object named MouseManager; Update asks it which side is
    /// shown and sends highlight on/off requests to it.
    /// </summary>
    private MouseManager mouse_manager_;

    public GameObject cell_prefab;
    public GameObject center_cell_prefab;


    /// <summary>
    /// ChucK instance on this object; Start runs the sequencer program in it and Update writes its
    /// global flag array.
    /// </summary>
    private ChuckSubInstance myChuck;
    /// <summary>
    /// Mirrors ChucK's global current_step, the 0–15 step counter, into C# for Update to read.
    /// </summary>
    private ChuckIntSyncer myAdvancerSyncer;
    private ChuckEventListener myAdvancerListener;

    // [side][direction][step]
    public GameObject[,,] board = new GameObject[2,6,16];

    /// <summary>
    /// Side whose cells were highlighted last; it starts false (side 1) and lets Update clear the
    /// old side when the view switches.
    /// </summary>
    protected bool last_side2_;

    /// <summary>
    /// Plane images of the three cube axes, 120 degrees apart; instantiateCell sums multiples of
    /// them, so cube coordinate (1,-1,0) lands at (√3, 0).
    /// </summary>
    protected Vector2 x_unit_vec_2D_ = new Vector2(Mathf.Sqrt(3)/2, 1f/2);
    protected Vector2 y_unit_vec_2D_ = new Vector2(-Mathf.Sqrt(3)/2, 1f/2);
    protected Vector2 z_unit_vec_2D_ = new Vector2(0, -1);
    /// <summary>
    /// Offsets to the six adjacent cells, each summing to zero; consecutive entries are 60 degrees
    /// apart, so stepping the index by one turns the walk in Start's labelling.
    /// </summary>
    protected Vector3Int[] hex_unit_vec_ = new Vector3Int[6] {new Vector3Int(1, -1, 0), new Vector3Int(0, -1, 1), new Vector3Int(-1, 0, 1), new Vector3Int(-1, 1, 0), new Vector3Int(0, 1, -1), new Vector3Int(1, 0, -1)};

    /// <summary>
    /// Step highlighted last; it begins at 15 so the counter's first step 0 differs from it and
    /// triggers the first highlight pass.
    /// </summary>
    protected int last_step_ = 15;
    /// <summary>
    /// Number of active steps, used as the modulus in Update; at 0, the starting value, no
    /// highlighting or flag writing happens.
    /// </summary>
    protected int board_state_ = 0;

    /// <summary>
    /// Creates center piece number direction at the origin, rotated 60*direction degrees about the
    /// vertical axis. It becomes step 0 of track direction on side 1 and of track (15 - direction)
    /// % 6 on side 2; out-of-range directions are ignored.
    /// </summary>
    private void instantiateCenterCell(int direction) {
        if (direction < 0 || direction >= 6) {
            return;
        }

		GameObject new_center_cell = Instantiate(center_cell_prefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 60*direction, 0));
		new_center_cell.name = "Cell_0_0_0_" + direction;
		new_center_cell.transform.SetParent(transform);
		new_center_cell.isStatic = true;
		CellInfo new_center_cell_info = new_center_cell.GetComponent<CellInfo>();
        new_center_cell_info.setCenterCell();

		new_center_cell_info.setHexCoordinate(new Vector3Int(0, 0, 0));
        new_center_cell_info.setCenterCellDirection(direction);

        int side1_direction = direction;
        // Mirror mapping for side 2: directions 0 to 5 become 3, 2, 1, 0, 5, 4, and applying it
        // twice returns the original direction.
        int side2_direction = (15 - direction) % 6;

        new_center_cell_info.setTrack(false, side1_direction);
        board[0, side1_direction, 0] = new_center_cell;

        new_center_cell_info.setTrack(true, side2_direction);
        board[1, side2_direction, 0] = new_center_cell;

        // set indices
        new_center_cell_info.setIndex(false, 0);
        new_center_cell_info.setIndex(true, 0);

	}

    /// <summary>
    /// Places a ring cell at the plane image of its cube coordinate, laid on the XZ plane, and
    /// names it Cell_x_y_z so later steps can find it by name; coordinates not summing to zero are
    /// skipped.
    /// </summary>
    private void instantiateCell(Vector3Int hex_coordinate) {
        int hex_x = hex_coordinate.x;
        int hex_y = hex_coordinate.y;
        int hex_z = hex_coordinate.z;

        if (hex_x + hex_y + hex_z != 0) {
            return;
		}

        Vector2 cell_2D_coordinate = hex_x * x_unit_vec_2D_ + hex_y * y_unit_vec_2D_ + hex_z * z_unit_vec_2D_;
        GameObject new_cell = Instantiate(cell_prefab, new Vector3(cell_2D_coordinate.x, 0, cell_2D_coordinate.y), Quaternion.identity);
		new_cell.name = "Cell_" + hex_x + "_" + hex_y + "_" + hex_z;
		new_cell.transform.SetParent(transform);
		new_cell.isStatic = true;
		CellInfo new_cell_info = new_cell.GetComponent<CellInfo>();

		new_cell_info.setHexCoordinate(hex_coordinate);
    }

    /// <summary>
    /// Records an existing ring cell as step index of track on the chosen side, in board and on the
    /// cell itself; the cell must already exist, since Find's result is used without a check.
    /// </summary>
    private void categorizeCell(Vector3Int hex_coordinate, bool side2, int track, int index) {
        int hex_x = hex_coordinate.x;
        int hex_y = hex_coordinate.y;
        int hex_z = hex_coordinate.z;

        GameObject cell_object = transform.Find("Cell_" + hex_x + "_" + hex_y + "_" + hex_z).gameObject;
        CellInfo cell_info = cell_object.GetComponent<CellInfo>();

        board[side2? 1 : 0, track, index] = cell_object;
        cell_info.setTrack(side2, track);
        cell_info.setIndex(side2, index);
    }


    // Start is called before the first frame update
    void Start()
    {
		// Needs a scene object named MouseManager carrying that component.
		mouse_manager_ = GameObject.Find("MouseManager").GetComponent<MouseManager>();

        // create center cells
        for (int i = 0; i < 6; ++i) {
			instantiateCenterCell(i);
		}

        // 91 triples in this range sum to zero; the check below drops the origin, whose place the
        // center pieces take, leaving 90 ring cells.
        for (int i = -5; i <= 5; ++i) {
            for (int j = -5; j <= 5; ++j) {
                for (int k = -5; k <= 5; ++k) {
                    if (i + j + k == 0) {
						if (i != j || j != k) {
                            instantiateCell(new Vector3Int(i, j, k));
						}
					}
				}
            }
        }

        // assign neighbors
        for (int i = 0; i < 6; ++i) {
			// Neighbor linking runs only after every cell exists, because addNeighbors finds cells
			// by name.
			GameObject current_center_cell = transform.Find("Cell_0_0_0_" + i).gameObject;
			CellInfo current_center_cell_info = current_center_cell.GetComponent<CellInfo>();
			current_center_cell_info.addNeighbors();
        }

        for (int i = -5; i <= 5; ++i) {
            for (int j = -5; j <= 5; ++j) {
                for (int k = -5; k <= 5; ++k) {
                    if (i + j + k == 0) {
						if (i != j || j != k) {
							GameObject current_cell = transform.Find("Cell_" + i + "_" + j + "_" + k).gameObject;
							CellInfo current_cell_info = current_cell.GetComponent<CellInfo>();
							current_cell_info.addNeighbors();
						}
					}
				}
            }
        }
        // label cells
        for (int i = 0; i < 6; ++i) {
            // Each track spirals out from the center: step 1 is the unit offset in direction i,
            // then the walk turns once before each segment of 1, 2, 3, 4 and 4 cells, reaching
            // step 15; with the center piece at step 0 that fills board's 16 slots and matches
            // ChucK's 16-step counter.
            int step = 1;

            int direction = i;
            // Side 2 starts from the mirrored direction and turns the other way, so its track i
            // mirrors side 1's and starts beside the center piece whose side-2 track is i.
            int direction2 = (15 - i) % 6;

            Vector3Int hex_coordinate = hex_unit_vec_[direction];
            Vector3Int hex_coordinate2 = hex_unit_vec_[direction2];

            categorizeCell(hex_coordinate, false, i, step);
            // Only the second call advances step, so both sides give each pair of cells the same
            // step number.
            categorizeCell(hex_coordinate2, true, i, step++);

            direction = (direction + 1) % 6;
            // Adding 6 before the modulus keeps the index non-negative, since C#'s % keeps the
            // sign of a negative left operand: 0 becomes 5, not -1.
            direction2 = (direction2 - 1 + 6) % 6;

            hex_coordinate += hex_unit_vec_[direction];
            hex_coordinate2 += hex_unit_vec_[direction2];

            categorizeCell(hex_coordinate, false, i, step);
            categorizeCell(hex_coordinate2, true, i, step++);

            direction = (direction + 1) % 6;
            direction2 = (direction2 - 1 + 6) % 6;

            for (int j = 0; j < 2; ++j) {
                hex_coordinate += hex_unit_vec_[direction];
                hex_coordinate2 += hex_unit_vec_[direction2];

                categorizeCell(hex_coordinate, false, i, step);
                categorizeCell(hex_coordinate2, true, i, step++);
            }

            direction = (direction + 1) % 6;
            direction2 = (direction2 - 1 + 6) % 6;

            for (int j = 0; j < 3; ++j) {
                hex_coordinate += hex_unit_vec_[direction];
                hex_coordinate2 += hex_unit_vec_[direction2];

                categorizeCell(hex_coordinate, false, i, step);
                categorizeCell(hex_coordinate2, true, i, step++);
            }
            direction = (direction + 1) % 6;
            direction2 = (direction2 - 1 + 6) % 6;

            for (int j = 0; j < 4; ++j) {
                hex_coordinate += hex_unit_vec_[direction];
                hex_coordinate2 += hex_unit_vec_[direction2];

                categorizeCell(hex_coordinate, false, i, step);
                categorizeCell(hex_coordinate2, true, i, step++);
            }
            direction = (direction + 1) % 6;
            direction2 = (direction2 - 1 + 6) % 6;

            for (int j = 0; j < 4; ++j) {
                hex_coordinate += hex_unit_vec_[direction];
                hex_coordinate2 += hex_unit_vec_[direction2];

                categorizeCell(hex_coordinate, false, i, step);
                categorizeCell(hex_coordinate2, true, i, step++);
            }
        }

        // add code to Chuck instance on object
        myChuck = GetComponent<ChuckSubInstance>();
		// In the ChucK loop each step lasts 60 / BPM / 4 seconds, a sixteenth note, about 0.167 s
		// at the default 90 BPM. Flag i plays sample i: kick, snare, hat, two pitched basses,
		// effect. Pitched samples play at rate 2^(n/12) for a random n from their scale, so n = 12
		// doubles the rate, an octave up.
		myChuck.RunCode(@"
			90 => global int BPM;
			0 => global int BPM_offset;

			//global Event notifier;

			NRev reverb => dac;
			0.0 => reverb.mix;

			[0, 3, 7, 8, 12] @=> int bass0_scale[];
			[-12, -10, 0, 3, 12] @=> int bass1_scale[];
			[0, 0, 2, 3, 7, 7] @=> int effect_scale[];

			fun void playSample(int i) {
				SndBuf sample => reverb;
				if (i == 0) me.dir() + ""kick.wav"" => sample.read;
				if (i == 1) me.dir() + ""snare5.wav"" => sample.read;
				if (i == 2) me.dir() + ""hat.wav"" => sample.read;
				if (i == 3) {
					bass0_scale[Math.random2(0, bass0_scale.cap()-1)] => int relative_note;
        			Math.pow(2.0, relative_note/12.0) => sample.rate;
					me.dir() + ""bass0.wav"" => sample.read;
				}
				if (i == 4) {
					bass1_scale[Math.random2(0, bass1_scale.cap()-1)] => int relative_note;
        			Math.pow(2.0, relative_note/12.0) => sample.rate;
					me.dir() + ""bass1.wav"" => sample.read;
				}
				if (i == 5) {
					effect_scale[Math.random2(0, effect_scale.cap()-1)] => int relative_note;
        			Math.pow(2.0, relative_note/12.0) => sample.rate;
					1.5 => sample.gain;
					me.dir() + ""effect.wav"" => sample.read;
				}
				1::second => now;
			}

			[0, 0, 0, 0, 0, 0] @=> global int flag[];
			fun void checkFlags() {
				for (0 => int i; i < 6; i++) {
					if (flag[i]) spork ~playSample(i);
				}
			}

			0 => global int current_step;
			while (true) {
				//notifier.broadcast();
				checkFlags();
				BPM + BPM_offset => int current_BPM;
				if (current_BPM < 0) 0 => current_BPM;
				(60.0 / current_BPM / 4)::second => now;
				(current_step + 1) % 16 => current_step;
			}

		");

		// Update reads the synced counter through GetCurrentValue every frame.
		myAdvancerSyncer = gameObject.AddComponent<ChuckIntSyncer>();
		myAdvancerSyncer.SyncInt(myChuck, "current_step");

    }

    public int getLastStep() {
        return last_step_;
    }

    public int getBoardState() {
        return board_state_;
    }

    /// <summary>
    /// A state of n limits highlighting and flags to steps 0 to n-1; values above 16 change
    /// nothing, as the counter already wraps at 16.
    /// </summary>
    public void setBoardState(int state) {
        board_state_ = state;
    }

    // Update is called once per frame
    void Update()
    {
        int current_value = myAdvancerSyncer.GetCurrentValue();
        if (board_state_ > 0) {
            // ChucK reads the flags as a step begins, so they are written for the next step.
            int next_value = (current_value + 1) % 16 % board_state_;
            // Example with board_state_ 8: counter 15 gives current step 7 and next step (16 % 16)
            // % 8 = 0, and counter 8 maps to step 0 again, so 8 steps repeat twice per 16-step
            // cycle.
            current_value %= board_state_;

            // highlighting logic only gets run when the step is different
            if (current_value != last_step_) {

                bool side2 = mouse_manager_.isSide2();

                // After a side switch, the previous step is unhighlighted on the old side, which
                // was the one lit, before last_side2_ takes the new side; otherwise it is cleared
                // on the current side.
                if (last_side2_ != side2) {
                    for (int i = 0; i < 6; ++i) {
                        GameObject current_hexagon = board[last_side2_? 1:0, i, last_step_];
                        mouse_manager_.setHighlightingFor(current_hexagon, false);
                    }
                    last_side2_ = side2;
                }
                else {
                    for (int i = 0; i < 6; ++i) {
                        GameObject current_hexagon = board[side2? 1:0, i, last_step_];
                        mouse_manager_.setHighlightingFor(current_hexagon, false);
                    }
                }

                // Lights the current step on all six tracks and sets each track's flag from its
                // cell at the next step; track i drives ChucK flag i, and so sample i.
                for (int i = 0; i < 6; ++i) {
                    GameObject current_hexagon = board[side2? 1:0, i, current_value];
                    mouse_manager_.setHighlightingFor(current_hexagon, true);

                    int current_state = board[side2? 1:0, i, next_value].GetComponent<CellInfo>().getState();

                    int flag = 0;

                    // && binds tighter than ||, so this is (state > 0 on side 1) or (state < 0 on
                    // side 2); state 0 is silent on both sides.
                    if (current_state > 0 && !side2 || current_state  < 0 && side2) {
                        flag = 1;
                    }

                    // set the flag for the next step's sample playback
                    myChuck.SetIntArrayValue("flag", (uint)i, flag);
                }



                // Stored only after a full pass, so later frames with the same counter value skip
                // all this work.
                last_step_ = current_value;
            }
        }

    }


}
