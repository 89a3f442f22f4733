/*
 * Holds one shared list of menu items and runs selection among the items whose parentMenu matches
 * the current menuName. Update runs at most once per frame. It first brings the selection back
 * into the active menu, then keyboard neighbours, the mouse ray and VR rays each propose a new
 * index, and later sources override earlier ones. Submit or Cancel passes the selected item's
 * action string to MenuAction, which switches menus, changes game state or loads scenes. Items
 * join through AddMenuObject, and entries that compare equal to null are pruned by ClearNullItems
 * before the list is indexed.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MenuCollection{

    public static List<MenuObject> menuObjects = new List<MenuObject>();
    /// <summary>
    /// Update reads menuObjects[selectedIndex] directly, so this must stay inside the list;
    /// ClearNullItems shifts it as entries are removed.
    /// </summary>
    public static int selectedIndex = 0;
    /// <summary>
    /// Mouse and VR hits count only for items whose parentMenu equals this name; an empty string
    /// makes Update return at once, as after NewGame or ResumeGame.
    /// </summary>
    public static string menuName = "Title";
    /// <summary>
    /// Starts below any real frame count, so the first frame's check never matches.
    /// </summary>
    static int lastUpdateFrame = -5;
    public static Camera cam;
    /// <summary>
    /// The mouse is tested only when it moves or clicks, so a resting pointer does not undo
    /// keyboard navigation.
    /// </summary>
    static Vector3 lastMousePos = Vector3.zero;

    /// <summary>
    /// Parallel to vrSelections: vrSelections[z] says whether the controller casting vrRays[z]
    /// pressed select, so it needs at least as many entries.
    /// </summary>
    public static List<Ray> vrRays = new List<Ray>();
    public static List<bool> vrSelections = new List<bool>();

    public static void Update(){
        // Several scripts may call Update in one frame; only the first call handles input.
        if(lastUpdateFrame == Time.frameCount){return;}
        lastUpdateFrame = Time.frameCount;
        if(menuName == string.Empty){return;}
        ClearNullItems();
        bool selected = false;
        bool cancel = false;
        // When the selected item belongs to another menu, selection jumps to the current menu's
        // shadowSelected item; if several match, the last in the list wins.
        if(menuObjects[selectedIndex].parentMenu != string.Empty
        && menuObjects[selectedIndex].parentMenu != menuName)
        {
            for(int i = 0; i < menuObjects.Count; i++)
            {
                if(menuObjects[i].parentMenu == menuName
                && menuObjects[i].shadowSelected){
                    selectedIndex = i;
                }
            }
        }
        // s_i gathers the candidate; keyboard, then mouse, then VR each overwrite it, so the last
        // source that matched wins.
        int s_i = selectedIndex;
        //Keyboard Navigation
        if(Sinput.GetButtonDownRepeating("Up")){
            // The neighbour reference is turned back into a list index by identity; if it is not
            // in the list, s_i stays unchanged.
            for(int i = 0; i < menuObjects.Count; i++)
            {
                if(menuObjects[i] == menuObjects[selectedIndex].itemAbove){
                    s_i = i;
                }
            }
        }
        if(Sinput.GetButtonDownRepeating("Down")){
            for(int i = 0; i < menuObjects.Count; i++)
            {
                if(menuObjects[i] == menuObjects[selectedIndex].itemBelow){
                    s_i = i;
                }
            }
        }
        if(Sinput.GetButtonDownRepeating("Left")){
            for(int i = 0; i < menuObjects.Count; i++)
            {
                if(menuObjects[i] ==menuObjects[ selectedIndex].itemToLeft){
                    s_i = i;
                }
            }
        }
        if(Sinput.GetButtonDownRepeating("Right")){
            for(int i = 0; i < menuObjects.Count; i++)
            {
                if(menuObjects[i] ==menuObjects[ selectedIndex].itemToRight){
                    s_i = i;
                }
            }
        }
        //Mouse Controls
        if(Input.mousePosition != lastMousePos || Input.GetKeyDown("mouse 0")){
            lastMousePos = Input.mousePosition;
            Ray ray = cam.ScreenPointToRay(lastMousePos);
            // Every selectable item of this menu that the ray hits within 9999 units overwrites
            // s_i, so with overlapping colliders the last item in the list wins.
            for(int i = 0; i < menuObjects.Count; i++)
            {
                RaycastHit hit = new RaycastHit();
                if(menuObjects[i].isSelectable
                && menuObjects[i].mouseCollision.Raycast(ray,out hit,9999)
                && menuObjects[i].parentMenu == menuName){
                    s_i = i;
                    if(Input.GetKeyDown("mouse 0")){
                        selected = true;
                    }
                }
            }
        }
        //VR Rays
        if(vrRays.Count > 0){
            for(int z = 0; z < vrRays.Count; z++){//Multiple VR controllers!
                for(int i = 0; i < menuObjects.Count; i++){
                    RaycastHit hit = new RaycastHit();
                    if(menuObjects[i].isSelectable
                    && menuObjects[i].mouseCollision.Raycast(vrRays[z],out hit,9999)
                    && menuObjects[i].parentMenu == menuName){
                        s_i = i;
                        if(vrSelections[z]){
                            selected = true;
                        }
                    }
                }
            }
        }
        // selected and shadowSelected move together; the reconciliation at the top of Update reads
        // shadowSelected.
        if(s_i != selectedIndex){
            menuObjects[selectedIndex].selected = false;
            menuObjects[selectedIndex].shadowSelected = false;
            selectedIndex = s_i;
            menuObjects[selectedIndex].selected = true;
            menuObjects[selectedIndex].shadowSelected = true;
        }
        // Submit and Cancel act after navigation, so a press in the same frame as a move applies
        // to the newly selected item.
        if(Sinput.GetButtonDown("Submit")){
            selected = true;
        }
        if(Sinput.GetButtonDown("Cancel")){
            cancel = true;
        }
        if(selected){
            MenuAction(menuObjects[selectedIndex].selectAction);
        }
        if(cancel){
            MenuAction(menuObjects[selectedIndex].cancelAction);
        }
    }

    /// <summary>
    /// Clears selected on every item and selects the last one whose action is ResumeRoll; if none
    /// has it, selectedIndex is left as it was.
    /// </summary>
    public static void SelectResumeRollButton(){
        for(int i = 0; i < menuObjects.Count; i++){
            menuObjects[i].selected = false;
            if(menuObjects[i].selectAction == "ResumeRoll"){
                selectedIndex = i;
                menuObjects[i].selected = true;
            }
        }
    }

    /// <summary>
    /// Each branch is tested separately and unknown strings do nothing; ResumeGame is the one
    /// branch that does not reset inputs.
    /// </summary>
    public static void MenuAction(string actionString){
        if(actionString == "NewGame"){
            MasterScript.instance.NewGameFromMenu();
            menuName = string.Empty;
            Sinput.ResetInputs();
        }
        if(actionString == "QuitGame"){
            Application.Quit();
            Sinput.ResetInputs();
        }
        if(actionString == "Controls"){
            Application.LoadLevel("SinputRebind");
            Sinput.ResetInputs();
        }
        if(actionString == "Credits")
        {
            menuName = "Credits";
            CreditsScript.showCredits = true;
            Sinput.ResetInputs();
        }
        if(actionString == "QuitCredits")
        {
            CreditsScript.showCredits = false;
            menuName = "Title";
            Sinput.ResetInputs();
        }
        if(actionString == "ResumeGame"){
            MasterScript.instance.paused = false;
            menuName = string.Empty;
        }
        if(actionString == "BackToTitle"){
            MasterScript.instance.paused = false;
            menuName = string.Empty;
            MasterScript.instance.BeginGame(true);
            MasterScript.instance.screen = "title";
            MasterScript.instance.music(0);
            Sinput.ResetInputs();
        }
    }

    /// <summary>
    /// The i-- rechecks the element that shifted into slot i after a removal. selectedIndex moves
    /// with the items after it, and back from the end if the last item goes.
    /// </summary>
    static void ClearNullItems(){
        for(int i = 0; i < menuObjects.Count; i++){
            if(menuObjects[i] == null){
                menuObjects.RemoveAt(i);
                // Example: with [A, null, B] and selectedIndex 2, removing slot 1 lowers the index
                // to 1, which still points at B.
                if(i < selectedIndex || (selectedIndex > 0 && selectedIndex == menuObjects.Count)){selectedIndex--;}
                i--;
            }
        }
    }

    public static void AddMenuObject(MenuObject mi){
        ClearNullItems();
        menuObjects.Add(mi);
        if(mi.selected){
            // A newly added item already marked selected takes the selection; otherwise the index
            // is kept.
            selectedIndex = menuObjects.Count-1;
        }
    }

    /// <summary>
    /// Only the selected flags are cleared; selectedIndex and shadowSelected keep their values.
    /// </summary>
    public static void DeselectAll(){
        ClearNullItems();
        for(int i = 0; i < menuObjects.Count; i++){
            menuObjects[i].selected = false;
        }
    }
    /// <summary>
    /// If menuObject is not in the list, every item ends up deselected and selectedIndex is
    /// unchanged.
    /// </summary>
    public static void SelectSpecific(MenuObject menuObject){
        ClearNullItems();
        for(int i = 0; i < menuObjects.Count; i++){
            menuObjects[i].selected = false;
            if(menuObject == menuObjects[i]){
                selectedIndex = i;
                menuObjects[selectedIndex].selected = true;
            }
        }
    }
}
