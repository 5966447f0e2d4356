/*
 * Plays a prologue: each line is typed out character by character, and the player must press a
 * button before the next line appears. After the last line, a controls image is shown and one more
 * press loads the game scene. Input comes from two InputActions built in code, whose callbacks set
 * flags that the coroutines poll. The skip action loads the game scene at once. The actions are
 * created in Awake, enabled in OnEnable and disposed in OnDestroy.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PrologueTypewriter : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TMP_Text prologueText;
    [SerializeField] private TMP_Text continueText;
    [SerializeField] private Image controlsImage;

    InputAction _anyPressAction;
    /// <summary>
    /// Set by the any-press callback and cleared in LateUpdate, so a polling coroutine sees it only
    /// in the frame of the press.
    /// </summary>
    bool _pressed;


    InputAction _skipAction;
    bool _skipRequested;

    Coroutine _runCoroutine;
    /// <summary>
    /// Guards SkipToGame so the scene load is requested only once, even if skip fires repeatedly.
    /// </summary>
    bool _loadingScene;

    [Header("Contenido")]
    [TextArea(2, 4)]
    [SerializeField]
    private string[] lines = new string[]
    {
        "Existe un mundo inundado de personas falsas. Esconden sus verdaderas intenciones tras máscaras.",
        "Las mentiras y los engaños lo han contaminado todo.",
        "Incluso al mundo que nos rodea.",
        "Hoy, lo más valioso es ser auténtico.",
        "Debo encontrar a esa persona.",
        "'Nada es más raro que la verdadera autenticidad.' - Ralph Waldo Emerson"
    };

    [Header("Typewriter")]
    [SerializeField] private float secondsPerChar = 0.03f;
    [SerializeField] private float endLinePause = 0.15f;

    [Header("Texto de continuar")]
    [SerializeField] private string continueMessage = "Presione cualquier tecla/botón para continuar";

    [Header("Skip")]
    [SerializeField] string gameSceneName = "Game";


    void Awake()
    {
        // -------- UI inicial --------
        if (prologueText)
            prologueText.text = "";

        if (continueText)
            continueText.text = "";

        if (controlsImage)
            controlsImage.gameObject.SetActive(false);


        // -------- ANY PRESS --------
        _anyPressAction = new InputAction(type: InputActionType.Button);

        _anyPressAction.AddBinding("<Keyboard>/anyKey");
        _anyPressAction.AddBinding("<Gamepad>/buttonSouth");  // X PS4
        _anyPressAction.AddBinding("<Gamepad>/start");        // Options PS4
        _anyPressAction.AddBinding("<Gamepad>/dpad");
        _anyPressAction.AddBinding("<Gamepad>/leftStickPress");
        _anyPressAction.AddBinding("<Gamepad>/rightStickPress");
        _anyPressAction.AddBinding("<Joystick>/trigger");


        // -------- SKIP BUTTON --------
        _skipAction = new InputAction(type: InputActionType.Button);

        _skipAction.AddBinding("<Keyboard>/escape");
        _skipAction.AddBinding("<Gamepad>/leftShoulder"); // botón L1 en PS4
    }

    void OnEnable()
    {
        _pressed = false;
        _skipRequested = false;
        // The flags are reset on each enable, so a re-enabled object starts with no stale press or
        // skip.
        _loadingScene = false;

        _anyPressAction.performed += OnAnyPressPerformed;
        _anyPressAction.Enable();

        _skipAction.performed += OnSkipPerformed;
        _skipAction.Enable();
    }


    void OnDisable()
    {
        _anyPressAction.performed -= OnAnyPressPerformed;
        _anyPressAction.Disable();

        _skipAction.performed -= OnSkipPerformed;
        _skipAction.Disable();
    }


    void OnDestroy()
    {
        _anyPressAction.Dispose();
        _skipAction.Dispose();
    }

    void OnAnyPressPerformed(InputAction.CallbackContext ctx)
    {
        _pressed = true;
    }

    void OnSkipPerformed(InputAction.CallbackContext ctx)
    {
        _skipRequested = true;
        // The flag is set before SkipToGame, so the coroutines stop at their next check even when
        // SkipToGame returns early.
        SkipToGame();
    }

    void LateUpdate()
    {
        _pressed = false;
    }


    void Start()
    {
        _runCoroutine = StartCoroutine(RunPrologue());
    }

    void SkipToGame()
    {
        if (_loadingScene) return;
        _loadingScene = true;

        if (_runCoroutine != null)
        {
            StopCoroutine(_runCoroutine);
            _runCoroutine = null;
        }

        if (prologueText) prologueText.text = "";
        if (continueText) continueText.text = "";

        SceneManager.LoadScene(gameSceneName);
    }

    IEnumerator RunPrologue()
    {
        prologueText.text = "";
        continueText.text = "";

        for (int i = 0; i < lines.Length; i++)
        {
            // Skip is checked before and after typing because TypeLine only exits early on skip,
            // which leaves this loop to end the whole prologue.
            if (_skipRequested) yield break;

            yield return TypeLine(lines[i]);

            if (_skipRequested) yield break;

            if (endLinePause > 0f)
                yield return new WaitForSeconds(endLinePause);

            continueText.text = continueMessage;
            yield return WaitForPress();

            continueText.text = "";
            prologueText.text = "";
        }

        // Si se acabaron las líneas → mostrar imagen de controles
        if (controlsImage)
            controlsImage.gameObject.SetActive(true);

        continueText.text = continueMessage;
        yield return WaitForPress();

        SceneManager.LoadScene(gameSceneName);
    }

    IEnumerator TypeLine(string line)
    {
        prologueText.text = "";

        for (int i = 0; i < line.Length; i++)
        {
            if (_skipRequested) yield break;

            char c = line[i];
            prologueText.text += c;

            // A newline is inserted after each period, so lines with several sentences wrap at
            // sentence ends.
            if (c == '.')
                prologueText.text += "\n";

            // With a delay of zero or less, the text is typed at one character per frame instead
            // of waiting.
            if (secondsPerChar > 0f)
                yield return new WaitForSeconds(secondsPerChar);
            else
                yield return null;
        }
    }

    IEnumerator WaitForPress()
    {
        // The first frame is skipped so that a press still flagged from the frame this wait starts
        // in, such as the one that ended the previous wait, is not counted twice.
        yield return null;

        while (true)
        {
            if (_skipRequested) yield break; 
            if (_pressed) yield break;
            yield return null;
        }
    }
}
