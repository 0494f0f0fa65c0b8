using UnityEngine;

public class pipeMovementScript : MonoBehaviour
{
    public float movementSpeed = 30;
    public float deadZone = -100;
    public logicScript logic;

    // Start is called before the first frame update
    void Start()
    {
        logic = GameObject.FindGameObjectWithTag("Logic").GetComponent<logicScript>();
    }

    // Update is called once per frame
    void Update()
    {
        // Pipes use their own speed, not logicScript.movementSpeed, so they scroll at a different
        // rate from the background.
        transform.position += Vector3.left * movementSpeed * Time.deltaTime;

        if (transform.position.x < deadZone)
        {
            Destroy(gameObject);
        }

        // Pipes are cleared whenever the game returns to the title state.
        if (logic.restartGameLoop)
        {
            Destroy(gameObject);
        }
    }
}
