using UnityEngine;
using Cocos2D;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;

public class PVEMovableItemSelectedGUI : MonoBehaviour
{
    //--------------------------------------------------------------------------------------
    #region BOTONES
    public enum TypeButton { INFO, RECALL, BOOST, BATTLE, SCOUT, CANCEL } //Tipos de botones

    public delegate void AttackBattleMap();
    #endregion

    //--------------------------------------------------------------------------------------
    #region CAMPOS
    private PVEMovableItemSelected _movableItemSelected; //Referencia
    private MovableItem _item;

    public List<TypeButton> _currentButtons; //Lista con los botones actuales

    private Image _backGroundButton; //Fondo con el que colorear las unidades

    private Dictionary<TypeButton, GUIMovableItemButton> _buttons; //Todos los botones disponibles

    public float _distanceBetweenButtons; //Distancia entre los botones

    private Vector2 _buttonSize; //Dimensiones de botones (escalado ya aplicado)

    public float _offsetYBase; //Distancia necesaria para que se vea bien el fondo

    public float _offsetYButton; //Distancia necesaria de los botones respecto a la unidad

    public float _offsetYButtonCurve; //Distancia para ponerlos en forma de curva

    private bool _showingButtons; //Flag para saber si se estan mostrando o no los botones
    #endregion
    //--------------------------------------------------------------------------------------

    //--------------------------------------------------------------------------------------
    #region STD
    private void Awake()
    {
        useGUILayout = false;
        enabled = false;

        loadButtons();
    }

    /// <summary>
    /// Setter
    /// </summary>
    public void init( PVEMovableItemSelected parent )
    {
        _movableItemSelected = parent;
    }

    /// <summary>
    /// Se cargan todos los botones en esta escena
    /// </summary>
    private void loadButtons()
    {
        Transform butttonsTransform = transform.Find( "Buttons" ); //Se coge el padre
        _buttons = new Dictionary<TypeButton, GUIMovableItemButton>(); //Crear la tabla

        GUIMovableItemButton tbutton = null;
        foreach( Transform t in butttonsTransform) //Para cada uno de los botones
        {
            tbutton = t.GetComponent<GUIMovableItemButton>();
            _buttons.Add(tbutton.getTypeButton(), tbutton ); //Se mete en la tabla
            t.localPosition = - Vector3.up * 1000; //Se oculta debajo de la pantalla
            tbutton.init(); //Se inicializan todos
            t.gameObject.SetActive(false); //Se oculta de la escena
        }
        //IMAGEN DE FONDO
        _backGroundButton = transform.Find( "BackGroundButton" ).GetComponent<Image>();
        _backGroundButton.transform.position = - Vector3.up * 1000; //Debajo de la pantalla

        if (tbutton != null) //Para que no explote en la prueba
            _buttonSize = tbutton.GetComponent<RectTransform>().sizeDelta * transform.localScale.x;
    }
    #endregion
    //--------------------------------------------------------------------------------------

    //--------------------------------------------------------------------------------------
    #region CUSTOM
    /// <summary>
    /// Se muestran los botones de esta unidad
    /// </summary>
    public void showInfo( MovableItem item )
    {
        if (_item != null) //Para evitar suscripciones a eventos fantasmas
        {
            _item.OnBigMapMoveArrivedAtDest -= onCompleteMovement;
            _item.OnBigMapMoveArrivedAtOrigin -= onCompleteMovement;
            _item.OnBigMapMoveRecall -= onCompleteMovement;
        }
        _item = item; //Para futuras referencias

        _item.OnBigMapMoveArrivedAtDest += onCompleteMovement;
        _item.OnBigMapMoveArrivedAtOrigin += onCompleteMovement;
        _item.OnBigMapMoveRecall += onCompleteMovement;

        CSTransform.setPosition(transform, item.getPos()); //Se pone el padre en el sitio

        if (updateCurrentButtons(item)) //Se mira los botones que se pueden mostrar
        {
            showButtons(item); //Se muestran
        }
    }

    /// <summary>
    /// Funcion que dice si los botones que se muestran son distintos a los actuales
    /// </summary>
    public bool updateCurrentButtons( MovableItem item )
    {
        List<TypeButton> oldButtons = new List<TypeButton>(_currentButtons); //Lista para ver si los botones cambian

        if (!item.getMoveInfo().playerID.Equals(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID()))
        {
            return false;
        }

        _currentButtons.Clear(); //Limpiar la lista

        if(item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT || item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY)
        {
            BigMapUnitMoveInfo unitMoveInfo = (BigMapUnitMoveInfo)item.getMoveInfo();
            //Si va en camino (no esta acampada)
            if (!unitMoveInfo.comingBack)
            {
                _currentButtons.Add(TypeButton.RECALL);

                if(unitMoveInfo.moveState != BigMapMoveInfo.MoveState.WaitAtDest)
                {
                    _currentButtons.Add(TypeButton.BOOST);
                }
                else if (unitMoveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT )
                {
                    _currentButtons.Add(TypeButton.SCOUT);
                }
                else
                {
                    _currentButtons.Add(TypeButton.BATTLE);
                }
            }
            else
            {
                //No hay botones
            }
        }
        else if(item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE || item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_RESOURCE)
        {
            //No hay botones aun
        }
        else if (item.getMoveInfo().moveTID == TID.TID_BIG_MAP_MOVABLE_BASE)
        {
            _currentButtons.Add(TypeButton.CANCEL); //Boton para ponerlo en movimiento
        }


        //Comparar listas
        return (!_showingButtons || !oldButtons.SequenceEqual(_currentButtons));
    }

    /// <summary>
    /// Se muestran los botones necesarios en la posicion necesaria
    /// </summary>
    public void showButtons( MovableItem item )
    {
        if(_currentButtons.Count > 0)
        {
            _showingButtons = true; //Se ponen a negro
            enabled = true; //Se activa el update

            //Se obtiene la posicion
            Vector3 midPos = item.getPos();

            //POSICION MEDIA Y PRIMERA POSICION
            Vector3 pos = item.getPos();
            float midXPos = pos.x; //Se guarda para la curva

            _backGroundButton.gameObject.SetActive(true); //Se muestra el fondo
            Singleton<CCActionManager>.Instance.AddAction(new CCFadeIn(0.2f), _backGroundButton.GetComponent<Image>() ); //Se le hace fade

            if (_currentButtons.Count != 1)
            {

                pos -= Vector3.right * (_buttonSize.x * 0.5f + _distanceBetweenButtons * 0.5f * 1f / (_currentButtons.Count - 1)) * (_currentButtons.Count - 1); //Se pone el primer boton
            }
            _backGroundButton.transform.position = pos;
            _backGroundButton.transform.position -= Vector3.up * _offsetYBase; //Se mueve debajo de las unidades
            _backGroundButton.transform.localPosition = new Vector3(0, _backGroundButton.transform.localPosition.y, 0); //Corregir la z

            //Y de los botones
            float yPos = pos.y - _buttonSize.y * 0.5f;
            pos.Set(pos.x, yPos, pos.z);

            pos += Vector3.up * _offsetYButtonCurve * (Mathf.Abs(midXPos - pos.x) + _offsetYButton);

            GUIMovableItemButton tbutton;
            //Se ponen los botones en la posicion inicial y se hace un fade in de cada uno
            Vector3 buttonPosInit = midPos;
            foreach (TypeButton b in _currentButtons)
            {
                tbutton = _buttons[b];

                buttonPosInit = midPos;
                //Se pone el boton en su posicion original
                tbutton.transform.position = buttonPosInit;

                //Se calcula la posicion a la que se tendra que mover
                buttonPosInit.Set(buttonPosInit.x - pos.x, buttonPosInit.y - pos.y, 0);

                tbutton.show(item);

                //Movimiento y Fade in
                Singleton<CCActionManager>.Instance.AddAction(new CCLocalMoveBy(0.1f, -buttonPosInit ), tbutton.transform );
                Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(0.1f, 0f, 1f), tbutton.GetComponent<CanvasGroup>());

                //Actualizacion de posiciones
                pos += Vector3.right * (_buttonSize.x + _distanceBetweenButtons / (_currentButtons.Count - 1));
                pos.Set(pos.x, yPos, pos.z);
                pos += Vector3.up * _offsetYButtonCurve * (Mathf.Abs(midXPos - pos.x) + _offsetYButton);
            }
        }
    }


    /// <summary>
    /// Funcion que actualiza el boton de scout antes de aparecer
    /// </summary>
    private void updateScoutButton()
    {

        AvaliableUnitsForScoutSys avaliableScout = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutAvaliableUnitsSys();

        if (!avaliableScout.isAtMyBase())
        {

        }
    }

    /// <summary>
    /// Funcion que actualiza el boton de attack
    /// </summary>
    private void updateAttackButton()
    {

        AvaliableUnitsForAttackSys avaliableAttack = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackAvaliableUnitsSys();

        if (avaliableAttack.unitsSentToAttack())
        {

        }
    }

    /// <summary>
    /// Se ocultan los botones de esta unidad
    /// </summary>
    public void hideButtons()
    {
        _showingButtons = false; //Se quita el negro
        enabled = false;

        //Para cada uno de los botones en pantalla
        foreach (TypeButton b in _currentButtons ) //Para la lista de actuales
        {
            _buttons[b].hide();
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_buttons[b].transform );
        }

        //Ocultar el backGround
        _backGroundButton.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (_showingButtons)
        {
            updatePosition();
        }
    }
    /// <summary>
    /// Funcion que actualiza la posicion si esta caminando
    /// </summary>
    private void updatePosition()
    {
        if(_movableItemSelected.getItem().getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToOrigin
            || _movableItemSelected.getItem().getMoveInfo().moveState == BigMapMoveInfo.MoveState.GoToDest) //Solo si cambia , se cambia
        {
            transform.position = _item.getPos(); //Se pone el padre en la posicion adecuada
        }
    }

    /// <summary>
    /// Cuando una unidad llegue a uno de los dos sitios, se actualiza la GUI
    /// </summary>
    private void onCompleteMovement()
    {
        if(_item.isSelected())
        {
             hideButtons();

            updateCurrentButtons(_item);
            showButtons(_item);
        }
    }
    #endregion
    //--------------------------------------------------------------------------------------

    //--------------------------------------------------------------------------------------
    #region CONTROLADORES DE BOTONES
    /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onInfoHandler(GUIMovableItemButton button)
    {
        _movableItemSelected.onInfoHandler();
    }

    /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onAttackHandler(GUIMovableItemButton button)
    {
        double shieldCT = (Double)Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getShieldCT();

        double rest = (double)SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(shieldCT);
        if (rest > 0) //Con shield activo
        {
            GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
            info.headerText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE_HEADER;
            info.mainText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE;
            info.oneButton = false;
            info.acceptMethod = removeShieldAndEnterBattle;

            Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
        }
        else
        {
            _movableItemSelected.onEnterBattleHandler();
        }
    }
    /// <summary>
    /// Se quita el shield y se entra en batalla
    /// </summary>
    private void removeShieldAndEnterBattle()
    {
        _movableItemSelected.removeShield();
        _movableItemSelected.onEnterBattleHandler();
    }

    /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onScoutHandler(GUIMovableItemButton button)
    {
        _movableItemSelected.onEnterScoutHandler();
    }

   /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onCallBackHandler(GUIMovableItemButton button)
    {
        _movableItemSelected.onCallBackHandler();
    }

   /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onCancelHandler(GUIMovableItemButton button)
    {
        _movableItemSelected.onCancelHandler();
    }

   /// <summary>
    /// Cuando se recibe un evento de click menu se envia al mapa pve
    /// </summary>
    public void onBoostHandler(GUIMovableItemButton button)
    {
        _movableItemSelected.onBoostHandler();
    }
    #endregion
    //--------------------------------------------------------------------------------------

}
