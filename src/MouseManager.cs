using UnityEngine;

/// <summary>
/// Holds the side the player is on and shows or hides the highlight material on a cell.
/// </summary>
public class MouseManager : MonoBehaviour
{
    private bool side2_ = false;

    public bool isSide2() {
        return side2_;
    }

    /// <summary>
    /// For the scene's UI. BoardManager clears the old side's cells on its next step.
    /// </summary>
    public void setSide2(bool side2) {
        side2_ = side2;
    }

    /// <summary>
    /// Highlighting remembers the cell's material in its CellInfo. Unhighlighting shows it again,
    /// only where the cell shows the highlight, so a cell never highlighted keeps its own.
    /// </summary>
    public void setHighlightingFor(GameObject cell, bool highlighted) {
        CellInfo cell_info = cell.GetComponent<CellInfo>();
        Renderer cell_renderer = cell.GetComponent<Renderer>();

        if (highlighted) {
            cell_info.setLastMaterial(cell_renderer.material);
            cell_renderer.material = cell_info.hex_highlight_material;
        }
        else if (cell_renderer.material == cell_info.hex_highlight_material) {
            cell_renderer.material = cell_info.getLastMaterial();
        }
    }
}
