/*
 * Draws a building's sprite on the battle map and reacts to its entity's events with layer
 * changes, construction post visibility and a selection effect. init caches the renderer, entity
 * and transform and registers listeners by scene: village or scout get selection and move
 * handling, while attack or replay get only upgrade events. Selecting enables the component so
 * Update runs the blink and one jump. Once the blink flag is off, Update deselects, which disables
 * it again. OnDestroy undoes the listeners and the scene-load subscription made in Awake.
 */
using UnityEngine;

/// <summary>
/// This shows the graphic in the Layer Main of the corresponded Building in the BattleMap
/// Also it handles the listeners of the controller 
/// </summary>
public class BuildingGraphic : MonoBehaviour {
    protected BattleMapGameEntity _battleMapEntity;
    protected Color _defaultColor = Color.white;
    protected Color _wantedColor;
    public const float TIME_INTERVAL = 0.7f;
    private float blinkInterval = 0f;
    private float blinkSpeed = 0.65f;
    protected bool _blink = false;
    protected SpriteRenderer _spriteRender;
    private bool paintingBlack = true;
    /** Transform position */
    protected Transform _transform;
    protected Vector3 _originalPos;
    public float _jumpTime;
    protected float _timeStamp;
    protected bool _jump = false;
    protected bool _up = false;
    protected Vector3 _jumpDistance;
    protected Vector3 _finalScale;
	
    //for the village, when buildings need to show the constructionPoles when change constructionPost
    public bool _showingConstructionPost = false;

	private void Awake() {
        // Starts disabled, so Update, with its blink and jump, only runs after setSelected(true)
        // turns it on.
        enabled = false;
        if (SceneManager.Instance != null) {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += OnLoadBattleMap;
        }
	}
	
	/**
	 * All graphics buildings need an Entity to connect with the Controller and the listeners
	 * */
	public virtual void init(BattleMapGameEntity mapGameEntity) {
        _spriteRender = GetComponent<SpriteRenderer>();
		_battleMapEntity = mapGameEntity;
        _transform = transform;

        //in the village we include all the graphic listeners for alt+click moving building
        if (SceneManager.Instance.isVillage() || SceneManager.Instance.isScout()) {
            // Only buildings and traps get upgrade, placement and can-build listeners; other
            // entities get only the selection listener.
            bool isABuildingOrTrap = PathFinderExtensions.isAnyBuilding(mapGameEntity.getCommonModel().getTID()) 
                || PathFinderExtensions.isAnyTrap(mapGameEntity.getCommonModel().getTID());
            mapGameEntity.getListenersInterface().addSelectedListener(setSelected, 1);
            if (isABuildingOrTrap) {
                mapGameEntity.getListenersInterface().addFinishUpgradeListener(this.finishUpgrade);
                mapGameEntity.getListenersInterface().addBuildingLeftInARightPositionListener(checkLayer, 1);
                mapGameEntity.getListenersInterface().addCanBuildListener(canBuildHandler, 1);
                mapGameEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
                if (mapGameEntity.getController().isSelected()) {
                    setSelected(true);
                }
            }
        } else if (SceneManager.Instance.isAttackOrReplay()) {
            bool isABuildingOrTrap = PathFinderExtensions.isAnyBuilding(mapGameEntity.getCommonModel().getTID()) 
                || PathFinderExtensions.isAnyTrap(mapGameEntity.getCommonModel().getTID());
            if (isABuildingOrTrap) {
                mapGameEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
                mapGameEntity.getListenersInterface().addFinishUpgradeListener(this.finishUpgrade);
            }
        }

        //The jump
        _originalPos = _transform.localPosition;
        // A jump rises 0.08 units over 0.1 seconds while growing to 1.08 scale, then falls back
        // over another 0.1 seconds.
        this._jumpDistance = Vector3.up * 0.08f;
        this._jumpTime = 0.1f;
        this._finalScale = Vector3.one + (Vector3.one * 0.08f);
	}

    public void setBattleMapEntity(BattleMapGameEntity entity) {
        _battleMapEntity = entity;
    }

    public void setDefaultColor(Color dfc) {
        _defaultColor = dfc;
    }
	
    /** Show the constructionPoles */
	private void startUpgrade() {
        // Shows the child named ConstructingPosts with all its children; the flag lets
        // OnLoadBattleMap hide it later.
        this._battleMapEntity.transform.Search("ConstructingPosts").setVisibleRecursive(true);
        _showingConstructionPost = true;
    }

    private bool canBuildHandler(bool canBuild) {
		// While placement is invalid or a building is being dragged, the sprite and its posts move
		// to the ItemsGUI layer. Otherwise they return to Items and the blink colour goes back to
		// the default. The method always returns true.
		if (canBuild == false || TouchController.Instance.getState() == TouchController.TouchState.MOVING_BUILDING) {
			setLayeringName("ItemsGUI");
            _battleMapEntity.transform.Search("ConstructingPosts").setLayerAndOrderRecursive("ItemsGUI");
		} else {
			setLayeringName("Items");
            _battleMapEntity.transform.Search("ConstructingPosts").setLayerAndOrderRecursive("Items");
			resetBlink();
		}
		return true;
	}
	
	void Update() {
		if (_blink) {
			blink(_blink);
		} else {
			// Runs on each enabled frame once the blink flag is off; setSelected(false) disables
			// the component and puts the position back.
			setSelected(false);
		}

        if (_jump) {
            jumpAndScale();
        }
	}

    public void OnLoadBattleMap() {
        //In the village, when a constructionPost is selected, need to hide the constructionPoles for all buildings/traps
        if (SceneManager.Instance.isVillage() && _showingConstructionPost) {
            // Posts are hidden only for a Building whose controller is neither upgrading nor
            // creating, so a building still under construction keeps them.
            if (_battleMapEntity != null && _battleMapEntity is Building && _battleMapEntity.getController() != null && !_battleMapEntity.getController().isUpgrading() && !_battleMapEntity.getController().isCreating()) {
                _battleMapEntity.transform.Search("ConstructingPosts").setVisibleRecursive(false);
                _showingConstructionPost = false;
            }
        }
    }

	/* Selected by Gameplay */
	public bool setSelected(bool selected) {
		_blink = selected;
		if (_blink) {
			_wantedColor = Color.black;
			blinkInterval = TIME_INTERVAL;
			paintingBlack = true;
		} else {
			resetBlink();
		}
        
        _jump = selected;
        this.enabled = selected;
        
        // Deselecting restores the stored position. Selecting records the current local position
        // as the base the jump moves from.
        if (_jump == false) {
            resetPos();
        } else {
            this._originalPos = transform.localPosition;
        }
        
		return true;
	}
	
	public virtual void checkLayer() {
		setLayeringName("Items");	
	}

    public virtual void finishUpgrade(bool ok) {
        // A successful upgrade swaps in the sprite for the new export name, taken from the atlas
        // file listed for the base export name. The posts are hidden whatever the result.
        if (ok) {
            BattleMapGameEntity entity = this._battleMapEntity;
            SpriteInfo spriteInfo = SpriteCache.Instance.spriteInfo(entity.getCommonModel().getExportNameBase());
            Sprite spriteFrame = SpriteCache.Instance.spriteFrameByName(entity.getCommonModel().getExportName(), spriteInfo.fileName);
            setGraphic(spriteFrame);
        }
        _battleMapEntity.transform.Search("ConstructingPosts").setVisibleRecursive(false);
    }

	protected virtual void blink(bool blink) {
		float td = Time.deltaTime;		
		this.blinkInterval -= td;
		// When the countdown runs out, the direction flips and a new 0.7 second interval starts.
		if (blinkInterval <= 0f) {
			if (paintingBlack) {
				_wantedColor = _defaultColor;
				paintingBlack = false;
			} else {
				paintingBlack = true;
				_wantedColor = Color.black;
			}
			blinkInterval = TIME_INTERVAL;
		}
		// Steps each colour channel by 0.65 times the frame time, down while painting black and up
		// otherwise. Over one 0.7 second interval that is 0.455, so a white sprite dips to about
		// 0.545 and comes back.
		float var = blinkSpeed * td;
		var = paintingBlack == true ? -var : var;
		
		_spriteRender.color += new Color(var, var, var, 0);				
	}
	
	protected virtual void resetBlink() {
		// Setting the colour directly ends any partial blink shade; a null renderer, as before
		// init, is skipped.
		if (_spriteRender != null) {
			_spriteRender.color = _defaultColor;
		}
	}

	public bool isBlink() {
		return _blink;		
	}

    public void setBlinkNoReturn(bool blink) {
        setSelected(blink);
    }

    #region Jump
    public void jumpAndScale() {
        // The rise phase lerps position and scale up over _jumpTime and runs only while _up is
        // true. When it completes, the fall phase starts from zero time and lerps back, after
        // which the jump ends and resetPos sets _up for the next jump.
        _timeStamp += Time.deltaTime;
        if (_up) {
            float perc = Mathf.Clamp01(_timeStamp / _jumpTime);
            _transform.localPosition = Vector3.Lerp(_originalPos, _originalPos + _jumpDistance, perc);
            _transform.localScale = Vector3.Lerp(Vector3.one, _finalScale, perc);
            if (perc >= 1) {
                _up = false;
                _timeStamp = 0f;
            }
        } else {

            float perc = Mathf.Clamp01(_timeStamp / _jumpTime);
            _transform.localPosition = Vector3.Lerp(_originalPos + _jumpDistance, _originalPos, perc);
            _transform.localScale = Vector3.Lerp(_finalScale, Vector3.one, perc);
            if (perc >= 1) {
                _jump = false;
                resetPos();
            }
        }
    }

    public void resetPos() {
        _up = true;
        if (SceneManager.Instance != null) {
            transform.localPosition = this._originalPos;
        }
        _timeStamp = 0f;
    }
    #endregion

	public virtual void setLayeringName(string layer) {
		_spriteRender.sortingLayerName = layer;
	}

	public virtual void setSoringOrder(int order) {
		_spriteRender.sortingOrder = order;
        // A child named StorageImage, when present, is drawn one order above the building.
        Transform storageImage = transform.Find("StorageImage");
        if (storageImage != null) {
            storageImage.GetComponent<SpriteRenderer>().sortingOrder = order + 1;
        }
    }

    public virtual void setDestroyedGraphic() {
        // The destroyed sprite always comes from the buildings_and_misc atlas and goes to the
        // BuildingGround layer.
        Sprite spFrame = SpriteCache.Instance.spriteFrameByName(_battleMapEntity.getCommonModel().getExportNameDestroyed(), "FullAtlas/buildings_and_misc");
        _spriteRender.sprite = spFrame;
		setLayeringName ("BuildingGround");
    }

    public virtual void setGraphic(Sprite sprite) {
        // A renderer fetched here, before init, also supplies the default colour from its current
        // tint.
        if (_spriteRender == null) {
            _spriteRender = GetComponent<SpriteRenderer>();
            _defaultColor = _spriteRender.color;
        }
        _spriteRender.sprite = sprite;
    }

    void OnEnable() {
    }

    void OnDisable() { 
    }

    public void removeListeners() {
        //Remove listeners if the building was not destroyed yet
        if (SceneManager.Instance != null && _battleMapEntity != null && _battleMapEntity.getController() != null) {
            _battleMapEntity.getListenersInterface().removeSelectedListener(setSelected);
            bool isABuildingOrTrap = PathFinderExtensions.isAnyBuilding(_battleMapEntity.getCommonModel().getTID()) || PathFinderExtensions.isAnyTrap(_battleMapEntity.getCommonModel().getTID());
            if (isABuildingOrTrap) {
                _battleMapEntity.getListenersInterface().removeFinishUpgradeListener(this.finishUpgrade);
                _battleMapEntity.getListenersInterface().removeBuildingLeftInARightPositionListener(checkLayer);
                _battleMapEntity.getListenersInterface().removeCanBuildListener(canBuildHandler);
                _battleMapEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
            }
        }
    } 

	void OnDestroy() {
        removeListeners();
        if (SceneManager.Instance != null) {
            SceneManager.Instance.OnBattleMapSceneWasLoaded -= OnLoadBattleMap;
        }
	}
}
