/*
 * Turns mouse input into button hovering and clicking, coin collection, and physics-based
 * grabbing, dragging, rotating and throwing of items. GAME calls UpdateInteractionHandler once per
 * frame; GetPlayerInputs samples the mouse, then GetMouseRaycast casts a camera ray against the
 * clickable layers to highlight buttons, fire clicks, start a grab and pick the outline target,
 * and sweeps a capsule along the same ray to collect decoratives. While the left button stays held
 * on a grabbed item, the item follows the ray's hit on a plane whose normal depends on the screen
 * type, or rotates when the right button is also held, and on release it is thrown with its last
 * frame's movement. The grab, button and plane state persists across frames in private fields, and
 * SetRaycastPlaneNormal must run again whenever the screen type changes, because only it sets the
 * plane's normal.
 */
using UnityEngine;

namespace LD40
{
    public class InteractionHandler
    {

        /// <summary>
        /// Rebuilt in GetMouseRaycast each frame and reused by MoveGrabbedItem, so the raycast has
        /// to run before any movement in the same frame.
        /// </summary>
        private Ray ray;
        /// <summary>
        /// Starts at zero, so the first frame's mouseDelta equals the whole mouse position.
        /// </summary>
        private Vector2 lastMousePosition = Vector2.zero;
        private RaycastHit raycastTarget;
        private int layersClickableObjects;
        private int layerDecoratives;

        /// <summary>
        /// Pressed is true only on the frame the left button goes down, Unpressed only on the frame
        /// it comes up, and mouseLeftClick on every frame it is held.
        /// </summary>
        private bool mouseLeftClickPressed;
        private bool mouseLeftClick;
        private bool mouseLeftClickUnpressed;
        private bool mouseRightClick;

        /// <summary>
        /// Pixel movement since the previous frame; RotateGrabbedItem uses it directly as degrees.
        /// </summary>
        private Vector2 mouseDelta;
        private float mouseWheelDelta;

        // For ResourcePanel's MouseRaycast
        public Vector2 MousePositionRatio;


        public InteractionHandler()
        {
            // Each named layer contributes one bit, so the raycast hits only objects on these five
            // layers.
            layersClickableObjects = (1 << LayerMask.NameToLayer("LootBox"))
                                        | (1 << LayerMask.NameToLayer("Loot"))
                                        | (1 << LayerMask.NameToLayer("ItemDecorative"))
                                        | (1 << LayerMask.NameToLayer("Button"))
                                        | (1 << LayerMask.NameToLayer("TextWithPhysics"));
            // Used only by the capsule sweep that collects coins.
            layerDecoratives = (1 << LayerMask.NameToLayer("ItemDecorative"));
            
            // Reads GAME.game.CurrentScreenType, so GAME must exist before this handler is built.
            SetRaycastPlaneNormal();

            // A cube primitive is created only to keep its mesh; the cube object itself is
            // switched off at once.
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            meshCube = go.GetComponent<MeshFilter>().mesh;
            go.SetActive(false);

        }

        // Called in GAME
        public void UpdateInteractionHandler()
        {
            // All per-frame work goes through here.
            GetPlayerInputs();
        }

        // Called in ResourcePanel
        public void SetRaycastPlaneNormal()
        {
            // Only the normal is chosen here, and the distance is reset to zero; PickUpItem later
            // moves the plane onto the grabbed item. The sign of each normal sets how distance
            // maps to a coordinate: with forward the plane is z = -distance, with down it is y =
            // distance, with up it is y = -distance.
            if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
            {
                RaycastPlane.SetNormalAndPosition(Vector3.forward, Vector3.zero);
            }
            else if (GAME.game.CurrentScreenType == ScreenType.Inventory)
            {
                RaycastPlane.SetNormalAndPosition(Vector3.down, Vector3.zero);
            }
            else if (GAME.game.CurrentScreenType == ScreenType.Shop)
            {
                RaycastPlane.SetNormalAndPosition(Vector3.up, Vector3.zero);
            }
        }


        private void GetPlayerInputs()
        {
            // Must be computed before lastMousePosition is overwritten at the end of this method.
            mouseDelta = (Vector2)Input.mousePosition - lastMousePosition;

            mouseLeftClickPressed = Input.GetMouseButtonDown(0);
            mouseLeftClick = Input.GetMouseButton(0);
            mouseLeftClickUnpressed = Input.GetMouseButtonUp(0);
            mouseRightClick = Input.GetMouseButton(1);
            mouseWheelDelta = Input.mouseScrollDelta.y;


            // Runs before the drag code so that an item picked up on this frame is already moved
            // on this frame, using this frame's ray.
            GetMouseRaycast();

            // White while the left button is held, purple otherwise.
            SetOutlineColor();


            // Holding the right button while dragging rotates the item in place instead of moving
            // it.
            if (mouseLeftClick && objectGrabbed != null)
            {
                if (mouseRightClick)
                {
                    RotateGrabbedItem();
                }
                else
                {
                    MoveGrabbedItem();
                }

                UpdateOutlinePosition();
            }

            if (mouseLeftClickUnpressed)
            {
                if (objectGrabbed != null)
                {
                    DropGrabbedItem();
                }

                // Releasing the button unlocks clicking, so the next press or drag over a button
                // can click again.
                lockButtonClicking = false;

                // To remove the button "Pressed" animation if we go out of hovering but stay pressed
                // CAREFUL!!! This will remove the  animation even if the actual button wasn't animated by this script (ex when it has been triggered)
                if (tCurrentHighlightedButton != null)
                {
                    GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Idle);
                    tCurrentHighlightedButton = null;
                }
            }


            // Updated last so the next frame's mouseDelta measures a full frame.
            lastMousePosition = Input.mousePosition;
        }


        private void GetMouseRaycast()
        {
            // Clamped to 0..1 so the ray stays inside the viewport when the cursor leaves the
            // window; ResourcePanel reads the same value.
            MousePositionRatio = new Vector2(
                Mathf.Max(0, Mathf.Min(1, Input.mousePosition.x / Screen.width)),
                Mathf.Max(0, Mathf.Min(1, Input.mousePosition.y / Screen.height)));
            ray = GAME.game.mainCamera.ViewportPointToRay(new Vector3(MousePositionRatio.x, MousePositionRatio.y, 0));

            // If nothing is hit within 50 units, the out value has no collider and the else branch
            // below runs.
            Physics.Raycast(ray.origin, ray.direction, out raycastTarget, 50, layersClickableObjects);

            if (raycastTarget.collider)
            {
                // Handle buttons highlighting
                if (raycastTarget.collider.tag == "Button")
                {
                    // A newly hovered button gets Hovered and any previous one is reset to Idle
                    // first; the same button is re-sent Hovered every frame.
                    if (tCurrentHighlightedButton == null)
                    {
                        tCurrentHighlightedButton = raycastTarget.collider.transform;
                        GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Hovered);
                    }
                    else if (tCurrentHighlightedButton != raycastTarget.collider.transform)
                    {
                        GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Idle);
                        tCurrentHighlightedButton = raycastTarget.collider.transform;
                        GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Hovered);
                    }
                    else
                    {
                        GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Hovered);
                    }

                }
                // if we were highlighting a button and aren't anymore, reset the color
                else if (tCurrentHighlightedButton != null)
                {
                    GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Idle);
                    tCurrentHighlightedButton = null;
                }


                // Set for buttons too, though the outline is only displayed for non-button
                // targets.
                objectOutlined = raycastTarget.collider.transform;

                if (mouseLeftClickPressed)
                {
                    if (raycastTarget.collider.tag == "Button")
                    {
                        // ButtonClicked's return value decides whether further clicks stay locked
                        // until the button is released.
                        if (!lockButtonClicking)
                        {
                            // The click sound is moved to the button before playing.
                            GAME.game.tClick.position = raycastTarget.collider.transform.position;
                            GAME.game.audioSourceClick.Play();

                            lockButtonClicking = GAME.game.ButtonClicked(raycastTarget.collider.transform, raycastTarget.point);
                        }
                    }
                    else
                    {
                        // Any other clickable layer hit on press is grabbed and outlined at once.
                        PickUpItem(raycastTarget.collider.transform);
                        DisplayOutline();
                    }
                }
                // Handle "dragging down a button". We set the trigger above when the mouse is pressed (always), but sometimes we pass above the button then click on something else, and still want to "click" the button
                else if (mouseLeftClick &&
                    objectGrabbed == null
                    && raycastTarget.collider.tag == "Button"
                    && !lockButtonClicking)
                {
                    // Unlike a direct press, this path plays no click sound.
                    lockButtonClicking = GAME.game.ButtonClicked(raycastTarget.collider.transform, raycastTarget.point);
                }
                else if (!mouseLeftClick)
                {
                    // With the button up, the outline follows whatever non-button object is
                    // hovered, and the grinder zone fades.
                    if (raycastTarget.collider.tag != "Button")
                    {
                        DisplayOutline();
                    }
                    HideGrinderDropZone();
                }
            }
            // Handle nothing clicked
            else
            {
                // if we were highlighting a button and aren't anymore, reset the color
                if (tCurrentHighlightedButton != null)
                {
                    GAME.game.UpdateButtonColor(tCurrentHighlightedButton, ButtonState.Idle);
                    tCurrentHighlightedButton = null;
                }

                // While the button is held over empty space the outline and drop zone are left as
                // they are, so a dragged item keeps them.
                if (!mouseLeftClick)
                {
                    HideOutline();
                    HideGrinderDropZone();
                }
            }



            // Runs every frame whatever the buttons do, so simply passing the cursor over coins
            // collects them. The radius is 0.02 + 0.06 × 2^bonus: bonus 0 gives 0.08, bonus 1
            // gives 0.14, bonus 2 gives 0.26.
            Collider[] hitColliders = Physics.OverlapCapsule(ray.origin, ray.origin + ray.direction * 50, 0.02f + 0.06f*Mathf.Pow(2, GAME.game.GetImprovementBonusValue(BonusType.MagneticCoinGrabSize)), layerDecoratives);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                ItemDecorative itemDecorative = GAME.game.FindItemDecorativeByTransform(hitColliders[i].transform);
                if (itemDecorative != null)
                {
                    GAME.game.SetSendDecorativeToResourcePanel(ResourceType.InGameGold, itemDecorative);
                }
            }

        }

        #region Private Pick, move and drop methods

        /// <summary>
        /// The collider clicked may sit on a child; the item actually moved is the transform of the
        /// nearest Rigidbody above it.
        /// </summary>
        private void PickUpItem(Transform t)
        {
            if (t != null)
            {
                Debug.Log("InteractionHandler:PickUpItem: picking up " + t.name + " - " + t.tag);

                objectGrabbedRigidbody = t.GetComponentInParent<Rigidbody>();
                if (objectGrabbedRigidbody != null)
                {
                    Debug.Log("InteractionHandler:PickUpItem: objectGrabbedRigidbody exists");

                    objectGrabbed = objectGrabbedRigidbody.transform;
                    objectGrabbedParent = GetItemParent(objectGrabbed);

                    if (t.tag == "LootBox")
                    {
                        // Loot boxes are looked up by their LootBoxInit root, not by the clicked
                        // child.
                        itemLootBoxGrabbed = GAME.game.FindItemLootBoxByTransform(GetLootBoxParent(t));
                        if(itemLootBoxGrabbed != null)
                        {
                            itemLootBoxGrabbed.ShakeLootBox(1);

                            GAME.game.tLootBoxDrop.position = objectGrabbed.position;
                            GAME.game.audioSourceLootBoxDrop.Play();

                            // Drop rates are recomputed both when a box is grabbed here and on
                            // every drop.
                            GAME.game.UpdateDropRates();
                        }
                        else
                        {
                            Debug.LogError("InteractionHandler: PickUpItem: ItemLootBox of the LootBox doesn't exist");
                        }
                    }
                    else if (t.tag == "Loot")
                    {
                        GAME.game.tTabletPick.position = objectGrabbed.position;
                        GAME.game.audioSourceTabletPick.Play();
                    }
                    else if (t.tag == "TextWithPhysics")
                    {
                        GAME.game.tGoldGrab.position = objectGrabbed.position;
                        GAME.game.audioSourceGoldGrab.Play();
                    }

                    // Kinematic so physics doesn't fight MovePosition while dragging;
                    // DropGrabbedItem turns physics back on.
                    objectGrabbedRigidbody.isKinematic = true;


                    // Puts the plane through the item's current position using the sign rules from
                    // SetRaycastPlaneNormal; for example, an item at z = 3 on LootDrop gives
                    // distance -3, the plane z = 3.
                    if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
                    {
                        targetRayPlaneDistance = -objectGrabbed.position.z;
                    }
                    else if (GAME.game.CurrentScreenType == ScreenType.Inventory)
                    {
                        targetRayPlaneDistance = objectGrabbed.position.y;
                    }
                    else if (GAME.game.CurrentScreenType == ScreenType.Shop)
                    {
                        targetRayPlaneDistance = -objectGrabbed.position.y;
                    }

                    // Current equals target, so the first drag frame doesn't ease from a stale
                    // value.
                    currentRayPlaneDistance = targetRayPlaneDistance;
                    RaycastPlane.distance = targetRayPlaneDistance;
                    // lerpPower grows by deltaTime × 0.15 per frame and is capped at 0.25 when
                    // used; at 60 fps it gains 0.0025 a frame, so it takes 90 frames (1.5 s) to go
                    // from 0.025 to full speed, making wheel depth changes ease in slowly just
                    // after a grab.
                    lerpPower = 0.025f;

                    Debug.Log("InteractionHandler:PickUpItem: picked up " + t.name + " (parent=" + objectGrabbedParent.name + ")");
                }
                else
                {
                    Debug.LogError("InteractionHandler:PickUpItem: no Rigidbody on clicked item");
                }

            }
            else
            {
                Debug.LogError("InteractionHandler:PickUpItem: no Transform t");
            }
        }

        /// <summary>
        /// Returns the transform holding LootBoxInit, found by walking up the hierarchy.
        /// </summary>
        public Transform GetLootBoxParent(Transform t)
        {
            return t.GetComponentInParent<LootBoxInit>().transform;
        }

        /// <summary>
        /// Maps any LootBox-tagged collider to its box root; other tags are returned unchanged.
        /// </summary>
        public Transform GetItemParent(Transform t)
        {
            if (t.tag == "LootBox")
            {
                return GetLootBoxParent(t);
            }
            else
            {
                return t;
            }
        }

        private void MoveGrabbedItem()
        {
            if (objectGrabbed != null)
            {
                // The wheel shifts the plane distance by one unit per scroll step, with the sign
                // flipped by the invert option.
                float coeffInvertMouseWheelDelta = mouseWheelDelta;

                if (GAME.game.OptionIsInvertMousewheel)
                {
                    coeffInvertMouseWheelDelta = -mouseWheelDelta;
                }

                // Clamped per screen: LootDrop -40..13, Inventory -4.4..5, Shop ±999. On LootDrop
                // a scroll of +1 from distance 0 gives -1, moving the plane to z = 1.
                if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
                {
                    targetRayPlaneDistance = Mathf.Max(-40, Mathf.Min(13, targetRayPlaneDistance - coeffInvertMouseWheelDelta));
                }
                else if (GAME.game.CurrentScreenType == ScreenType.Inventory)
                {
                    targetRayPlaneDistance = Mathf.Max(-4.4f, Mathf.Min(5f, targetRayPlaneDistance - coeffInvertMouseWheelDelta));
                }
                else if (GAME.game.CurrentScreenType == ScreenType.Shop)
                {
                    targetRayPlaneDistance = Mathf.Max(-999, Mathf.Min(999, targetRayPlaneDistance - coeffInvertMouseWheelDelta));
                }

                // The plane eases from its current distance toward the target, at a rate that
                // grows with lerpPower but never exceeds 0.25 per frame.
                RaycastPlane.distance = Mathf.Lerp(currentRayPlaneDistance, targetRayPlaneDistance, Mathf.Min(lerpPower, 0.25f));

                // Ray caste the mouse with a plane at a distance d
                // The plane's normal is independent from the mouse

                if (RaycastPlane.Raycast(ray, out currentRayPlaneDistance))
                {
                    // The out value here is the distance along the ray, not the plane distance;
                    // the field is restored to the plane distance after this block.
                    Vector3 pos = ray.GetPoint(currentRayPlaneDistance);
                    if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
                    {
                        // On LootDrop the item cannot be dragged below a height of 0.6.
                        pos.y = Mathf.Max(0.6f, pos.y);
                    }

                    // Remember the movement of the objectGrabbed, to give it an impulsion when we throw it
                    lastGrabbedItemDelta = pos - objectGrabbed.position;

                    // With Kinematics (!!! to set up with Kinematics = true in our case)
                    objectGrabbedRigidbody.MovePosition(pos);

                    // A box shakes in proportion to how far it moved this frame, so faster drags
                    // shake it harder.
                    if (objectGrabbed.tag == "LootBox")
                    {
                        itemLootBoxGrabbed.ShakeLootBox(Vector3.Magnitude(lastGrabbedItemDelta));
                    }

                }
                lerpPower += (Time.deltaTime * 0.15f);

                // Restores the field to the plane distance after the raycast reused it as a ray
                // distance.
                currentRayPlaneDistance = RaycastPlane.distance;


                // refresh the display of the Grinder drop zone
                DisplayGrinderDropZone();
            }
            else
            {
                Debug.LogError("InteractionHandler:MoveGrabbedItem: grabbed item doesn't exist");

                // Clears the grab state so the next frame stops trying to move.
                DropGrabbedItem();
            }
        }

        private void RotateGrabbedItem()
        {
            // Mouse pixels become degrees per frame: 5 pixels of horizontal motion rotate the item
            // by 5 degrees.
            Vector2 rotationDelta = mouseDelta;

            if (GAME.game.OptionIsInvertRotationX)
            {
                rotationDelta.x = -rotationDelta.x;
            }
            if (GAME.game.OptionIsInvertRotationY)
            {
                rotationDelta.y = -rotationDelta.y;
            }

            // Vertical motion turns about world x on both screens; horizontal motion turns about
            // world -y on LootDrop and about world -z on Inventory. Shop items are not rotated.
            if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
            {
                objectGrabbed.Rotate(new Vector3(rotationDelta.y, -rotationDelta.x, 0f), Space.World);
            }
            else if (GAME.game.CurrentScreenType == ScreenType.Inventory)
            {
                objectGrabbed.Rotate(new Vector3(rotationDelta.y, 0f, -rotationDelta.x), Space.World);
            }
        }

        private void DropGrabbedItem()
        {
            if (objectGrabbedRigidbody != null)
            {
                objectGrabbedRigidbody.isKinematic = false;

                // The last frame's displacement becomes the throw impulse; a 0.2-unit move on a
                // body of mass 1 leaves it at 0.2 units per second.
                objectGrabbedRigidbody.AddForce(lastGrabbedItemDelta, ForceMode.Impulse);
            }

            objectGrabbed = null;
            itemLootBoxGrabbed = null;

            // Recomputed after the box reference is cleared.
            GAME.game.UpdateDropRates();
        }

        /// <summary>
        /// True only between grabbing a loot box and dropping it.
        /// </summary>
        public bool IsItemLootBoxGrabbed()
        {
            if (itemLootBoxGrabbed != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a grabbed box; callers should check IsItemLootBoxGrabbed first, since the field is
        /// null otherwise.
        /// </summary>
        public ItemGrade GetGrabbedLootBoxGrade()
        {
            return itemLootBoxGrabbed.ItemGrade;
        }

        private void DisplayGrinderDropZone()
        {
            if (GAME.game.CurrentScreenType == ScreenType.LootDrop)
            {
                // Target alpha is 0.75 − 0.1 × distance to the item, floored at 0: 2 units gives
                // 0.55 and 7.5 or more gives 0. Alpha moves 10% toward it each frame.
                alpha = Mathf.Lerp(alpha, Mathf.Max(0, 0.75f - 0.1f * Vector3.Magnitude(GAME.game.TVfxGrinderDropZone.position - objectGrabbed.position)), 0.1f);
                // Relies on a fixed child layout: child 1 carries a faint tint scaled by 0.03, and
                // child 0's three children show the main colors.
                GAME.game.TVfxGrinderDropZone.GetChild(1).GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(0.25f, 0.75f, 0, alpha * 0.03f));
                GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(1, 1, 1, alpha));
                GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(1).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0, 1, 0, alpha));
                GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(2).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0, 1, 0, alpha));

                // The zone slides 5% per frame toward the grabbed item's height, keeping its own x
                // and z.
                GAME.game.TVfxGrinderDropZone.position = Vector3.Lerp(GAME.game.TVfxGrinderDropZone.position, new Vector3(GAME.game.TVfxGrinderDropZone.position.x, objectGrabbed.position.y, GAME.game.TVfxGrinderDropZone.position.z), 0.05f);
            }
            else
            {
                HideGrinderDropZone();
            }

        }

        private void HideGrinderDropZone()
        {
            // Fades 10% toward zero per call, so repeated frames give a gradual fade rather than
            // an instant hide.
            alpha = Mathf.Lerp(alpha, 0, 0.1f);
            GAME.game.TVfxGrinderDropZone.GetChild(1).GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(0.25f, 0.75f, 0, alpha * 0.03f));
            GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(1, 1, 1, alpha));
            GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(1).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0, 1, 0, alpha));
            GAME.game.TVfxGrinderDropZone.GetChild(0).GetChild(2).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0, 1, 0, alpha));
        }

        private void DisplayOutline()
        {

            GAME.game.TOutline.gameObject.SetActive(true);
            // TextWithPhysics objects get an active outline with no mesh; everything else must
            // carry a MeshFilter, whose mesh is copied.
            if (objectOutlined.tag == "TextWithPhysics")
            {
                GAME.game.TOutline.GetComponent<MeshFilter>().mesh = null;
            }
            else
            {
                GAME.game.TOutline.GetComponent<MeshFilter>().mesh = objectOutlined.GetComponent<MeshFilter>().mesh;
                GAME.game.TOutline.localScale = Vector3.one;
            }

            UpdateOutlinePosition();
        }

        private void UpdateOutlinePosition()
        {
            // While dragging, the outline tracks the grabbed item rather than whatever is hovered.
            if (mouseLeftClick && objectGrabbed != null)
            {
                GAME.game.TOutline.position = objectGrabbed.position;
                GAME.game.TOutline.rotation = objectGrabbed.rotation;
            }
            else if (objectOutlined != null)
            {
                GAME.game.TOutline.position = objectOutlined.position;
                GAME.game.TOutline.rotation = objectOutlined.rotation;
            }

            // Width is (10 − plane distance) × 0.0018 + 0.01, clamped to 0.01..0.1: distance 0
            // gives 0.028, -40 gives 0.1, and 10 or more gives 0.01.
            GAME.game.TOutline.GetComponent<MeshRenderer>().material.SetFloat("_Outline", Mathf.Min(0.1f, Mathf.Max(0.01f, (10 - RaycastPlane.distance) * 0.0018f + 0.01f)));
        }

        private void SetOutlineColor()
        {
            if (mouseLeftClick)
            {
                GAME.game.TOutline.GetComponent<MeshRenderer>().material.SetColor("_OutlineColor", Color.white);
            }
            else
            {
                GAME.game.TOutline.GetComponent<MeshRenderer>().material.SetColor("_OutlineColor", new Color(0.6f, 0f, 0.80f, 1f));
            }
        }

        private void HideOutline()
        {
            GAME.game.TOutline.gameObject.SetActive(false);
        }
        #endregion



        #region private 
        /// <summary>
        /// Shared by pickup and movement: the normal comes from SetRaycastPlaneNormal, the distance
        /// from PickUpItem and MoveGrabbedItem.
        /// </summary>
        private Plane RaycastPlane = new Plane();

        /// <summary>
        /// Last object hit under the cursor; kept when the ray hits nothing.
        /// </summary>
        private Transform objectOutlined;
        private Transform objectGrabbed;
        private Transform objectGrabbedParent;
        /// <summary>
        /// Set only when a LootBox-tagged item is grabbed and its record is found.
        /// </summary>
        private ItemLootBox itemLootBoxGrabbed;
        private Rigidbody objectGrabbedRigidbody;
        /// <summary>
        /// Plane distance actually used this frame; targetRayPlaneDistance is where the wheel wants
        /// it, and the two converge by lerp.
        /// </summary>
        private float currentRayPlaneDistance;
        private float targetRayPlaneDistance;
        /// <summary>
        /// Last frame's displacement while dragging, reused as the throw impulse on release.
        /// </summary>
        private Vector3 lastGrabbedItemDelta;

        /// <summary>
        /// Blocks repeated ButtonClicked calls until the left button is released.
        /// </summary>
        private bool lockButtonClicking;
        private Transform tCurrentHighlightedButton;

        /// <summary>
        /// Eases plane-distance changes in after a grab; reset on each pickup.
        /// </summary>
        private float lerpPower;
        /// <summary>
        /// Shared fade level of the grinder drop zone, so showing and hiding blend smoothly between
        /// calls.
        /// </summary>
        private float alpha;

        private Mesh meshCube;

        #endregion

    }
}
