/*
 * Models the shift gate as a graph of cells from ShiftPatternGenerator, where labelled cells stand
 * for gears and unlabelled cells for neutral. Directional input moves the current cell, and a
 * change of label raises OnGearShift, through which the car learns the new gear. While the clutch
 * is out, shifting is locked: the knob cannot leave a gear and cannot enter one. Gear ratios come
 * from an array built in Awake and indexed by gear number.
 */
using System;
using System.Linq;
using ShiftPattern;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Zenject;

public class PlayerGearShifter : MonoBehaviour, IGearShifter
{
    [SerializeField, Range(0f, 5f)] float[] gears;
    [SerializeField] int gearCount = 6;

    public Cell CurrentCell { get; private set; }
    public ShiftGraph CurrentGraph { get; private set; }

    bool _shiftingLocked;

    public UnityEvent<Cell, Cell> OnCurrentCellChanged;

    [SerializeField] Animator shifterAnimator;
    [SerializeField] AudioSource GearShiftSFX;
    [SerializeField] Animator clutchAnimator;
    [SerializeField] AudioSource ClutchConnectSFX;
    [SerializeField] AudioSource ClutchDisconnectSFX;

    InputActionAsset _inputActionMap;

    private void Start()
    {
        _shiftingLocked = true;
    }

    void Awake()
    {
        
        CurrentGraph = ShiftPatternGenerator.GenerateComplete(10, 10, gearCount, true);

        // The ratio for gear i is 8 × 0.8^i over gearCount + 1 entries, replacing any inspector
        // values: gear 1 is 6.4, gear 2 is 5.12 and gear 6 about 2.10, while index 0 is neutral
        // and set to 0.
        gears = Enumerable.Range(0, gearCount + 1)
            .Select(i => 8f * Mathf.Pow(0.8f, i))
            .ToArray();

        gears[0] = 0;
        CurrentCell = CurrentGraph.center;
    }

    [Inject]
    public void Construct(GameManager gameManager, InputActionAsset inputActionMap)
    {
            gearCount = gameManager.GetCurrentRaceConfig().numberOfGears;

            _inputActionMap = inputActionMap;
            inputActionMap.FindActionMap("Player").FindAction("Move").performed += ShifterMoveInput;
            inputActionMap.FindActionMap("Player").FindAction("Move").canceled += ShifterMoveInput;

    }

    // The input asset outlives the race scene, so the handlers go with this shifter.
    private void OnDestroy()
    {
        _inputActionMap.FindActionMap("Player").FindAction("Move").performed -= ShifterMoveInput;
        _inputActionMap.FindActionMap("Player").FindAction("Move").canceled -= ShifterMoveInput;
    }

    public void ShifterMoveInput(InputAction.CallbackContext context)
    {        
        Vector2 moveValue = context.ReadValue<Vector2>();
        if (moveValue == Vector2.zero) return;
        if (moveValue == Vector2.up)
        {
            shifterAnimator.SetTrigger("UP");
        }
        else if (moveValue == Vector2.down)
        {
            shifterAnimator.SetTrigger("DOWN");
        }
        else if (moveValue == Vector2.left)
        {
            // Left input plays the RIGHT animation and right input plays LEFT.
            shifterAnimator.SetTrigger("RIGHT");
        }
        else if (moveValue == Vector2.right)
        {
            shifterAnimator.SetTrigger("LEFT");
        }
        // With the clutch out, a knob in gear stays put; off a gear it may move, but MoveShifter
        // refuses to enter a labelled cell.
        if (_shiftingLocked && CurrentGraph.HasLabel(CurrentCell))
        {
            shifterAnimator.SetBool("Locked", true);
            return; 
        }
        else
        {
            shifterAnimator.SetBool("Locked", false);
            GearShiftSFX.Play();
        }
        var inputVector = Vector3Int.zero;
        // Rounding turns a diagonal such as (0.71, 0.71) into (1, 1), which moves the knob only if
        // that diagonal neighbour exists.
        inputVector.x = Mathf.RoundToInt(moveValue.x);
        inputVector.y = Mathf.RoundToInt(moveValue.y);
        Cell newCell = MoveShifter(CurrentGraph, CurrentCell, inputVector, !_shiftingLocked);

        // This is raised before the equality check, so listeners also hear about attempts that
        // went nowhere.
        OnCurrentCellChanged?.Invoke(CurrentCell, newCell);
        
        if (newCell.Equals(CurrentCell))
        {
            return;
        }

        var newGearValue = CurrentGraph.labels.GetValueOrDefault(newCell);
        var oldGearValue = CurrentGraph.labels.GetValueOrDefault(CurrentCell);

        if (newGearValue != oldGearValue)
        {
            Debug.Log("GearShifted: " +  newGearValue);
            // CurrentCell changes only after the event, so a handler that calls GetCurrentGear
            // still gets the old gear.
            OnGearShift?.Invoke(newGearValue);
        }
        CurrentCell = newCell;
    }

    static Cell MoveShifter(ShiftGraph graph, Cell currentCell, Vector3Int inputVector, bool canShiftIntoFinal)
    {
        // Slides the knob in one direction: the first step is always tried, then it keeps going
        // only through cells with exactly two neighbours, stopping at a junction, at the end of
        // the gate, or before a labelled cell it may not enter.
        var firstIteration = true;
        while (true)
        {
            if (graph.adjacency.TryGetValue(currentCell, out var adjacentNodes) == false)
                break;

            if (firstIteration == false && adjacentNodes.Count != 2)
                break;
            firstIteration = false;
                    
            var targetCell = new Cell
            {
                col = currentCell.col + inputVector.x,
                row = currentCell.row + inputVector.y,
            };
            if (adjacentNodes.TryGetValue(targetCell, out var nextCell) == false)
                break;

            if (canShiftIntoFinal == false && graph.labels.ContainsKey(nextCell))
                break;

            currentCell = nextCell;
        }

        return currentCell;
    }
    
    public float GetCurrentGearRatio()
    {
        var currentGear = CurrentGraph.labels.GetValueOrDefault(CurrentCell, 0);
        return gears[currentGear];
    }
    public float[] Gears => gears;

    public int GetCurrentGear()
    {
        return CurrentGraph.labels.GetValueOrDefault(CurrentCell, 0);
    }
    public float GetGearRatio(int gear)
    {
        return Gears[gear];
    }

	public void ClutchPressed()
	{
		_shiftingLocked = false;
		clutchAnimator.SetBool("ClutchPressed", true);
		ClutchDisconnectSFX.Play();
	}

	public void ClutchReleased()
	{
		_shiftingLocked = true;
		clutchAnimator.SetBool("ClutchPressed", false);
		ClutchConnectSFX.Play();
	}

	public Action<int> OnGearShift { get; set; }
}
