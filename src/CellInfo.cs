/*
 * Holds per-cell data for the hex board: its cube coordinate, whether it is one of the six center
 * pieces and which way that piece faces, a state, a health value, and a separate track and step
 * index for each side. It also keeps the material to restore after highlighting. Its neighbor list
 * is filled by addNeighbors, which finds sibling cells by name under the object named Board, so
 * every cell must exist before that call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CellInfo : MonoBehaviour
{
    private Vector3Int hex_coordinate_;
    private int center_cell_direction_;
    /// <summary>
    /// The board reads the sign: positive sounds on side 1, negative on side 2, 0 on neither.
    /// </summary>
    private int state_;
    private float health_;
    private bool is_center_cell_ = false;

    private int side1_track_;
    private int side1_index_;
    private int side2_track_;
    private int side2_index_;

    public Material hex_highlight_material;
    private Material last_material_;

    public List<GameObject> neighbor_cells_;

    private Vector3Int[] hex_unit_vec_ = new Vector3Int[6] {new Vector3Int(1, -1, 0), new Vector3Int(0, -1, 1), new Vector3Int(-1, 0, 1), new Vector3Int(-1, 1, 0), new Vector3Int(0, 1, -1), new Vector3Int(1, 0, -1)};

    public Vector3Int getHexCoordinate() {
        return hex_coordinate_;
    }

    public void setHexCoordinate(Vector3Int hex_coordinate) {
        hex_coordinate_ = hex_coordinate;
    }

    public int getCenterCellDirection() {
        return center_cell_direction_;
    }

    public void setCenterCellDirection(int direction) {
        center_cell_direction_ = direction;
    }

    public int getState() {
        return state_;
    }

    public void setState(int state) {
        state_ = state;
    }

    public float getHealth() {
        return health_;
    }

    public void setHealth(float value) {
        health_ = value;
    }

    public void reduceHealthBy(float value) {
        health_ -= value;
    }

    public bool isCenterCell() {
        return is_center_cell_;
    }

    public void setCenterCell() {
        is_center_cell_ = true;
    }

    public int getTrack(bool side2) {
        return side2? side2_track_ : side1_track_;
    }

    public void setTrack(bool side2, int track) {
        if (!side2) {
            side1_track_ = track;
        }
        else {
            side2_track_ = track;
        }
    }

    public int getIndex(bool side2) {
        return side2? side2_index_ : side1_index_;
    }

    public void setIndex(bool side2, int index) {
        if (!side2) {
            side1_index_ = index;
        }
        else {
            side2_index_ = index;
        }
    }

    public Material getLastMaterial() {
		return last_material_;
    }

    public void setLastMaterial(Material material) {
		// The highlight material is never stored, so the saved value stays the last ordinary
		// material even when this is called on a highlighted cell.
		if (material != hex_highlight_material) {
			last_material_ = material;
		}
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Appends to neighbor_cells_ without clearing it, so each cell should be linked once.
    /// </summary>
    public void addNeighbors() {
        BoardManager board_manager = GameObject.Find("Board").GetComponent<BoardManager>();
        if (!is_center_cell_) {
            for (int i = 0; i < 6; ++i) {
                // A ring cell at unit offset i takes center piece i, the one rotated toward it, in
                // place of the origin, and still takes the ring cell beyond it in direction i.
                if (hex_coordinate_ == hex_unit_vec_[i]) {
                    GameObject center_cell = board_manager.transform.Find("Cell_0_0_0_" + i).gameObject;
                    if (center_cell) {
						neighbor_cells_.Add(center_cell);
					}
                }

                Vector3Int new_hex_coordinate = hex_coordinate_ + hex_unit_vec_[i];

                int x = new_hex_coordinate.x;
                int y = new_hex_coordinate.y;
                int z = new_hex_coordinate.z;

                // With components summing to zero, equal components mean the origin, which has no
                // single cell; the center piece added above stands in for it.
                if (x == y && y == z) {
                    continue;
                }

                // Drops positions beyond radius 5, so cells on the edge get fewer than six
                // neighbors.
                if (!(Mathf.Abs(x) < 6 && Mathf.Abs(y) < 6 && Mathf.Abs(z) < 6)) {
                    continue;
                }

                GameObject cell = board_manager.transform.Find("Cell_" + x + "_" + y + "_" + z).gameObject;
                neighbor_cells_.Add(cell);
            }
        }
        else {
        	// A center piece touches the two pieces on either side of it and the ring cell at its
        	// own unit offset: direction 0 links pieces 1 and 5 and cell (1,-1,0).
        	int next_direction = (center_cell_direction_ + 1) % 6;
        	int previous_direction = (center_cell_direction_ + 6 - 1) % 6;
			GameObject next_center_cell = board_manager.transform.Find("Cell_0_0_0_" + next_direction).gameObject;
			GameObject previous_center_cell = board_manager.transform.Find("Cell_0_0_0_" + previous_direction).gameObject;
			neighbor_cells_.Add(next_center_cell);
			neighbor_cells_.Add(previous_center_cell);

			Vector3Int cell_coordinate = hex_unit_vec_[center_cell_direction_];
			int x = cell_coordinate.x;
			int y = cell_coordinate.y;
			int z = cell_coordinate.z;

            GameObject cell = board_manager.transform.Find("Cell_" + x + "_" + y + "_" + z).gameObject;
            neighbor_cells_.Add(cell);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }
}
