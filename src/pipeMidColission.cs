using UnityEngine;

public class pipeMidColission : MonoBehaviour
{
    public logicScript logic;
    // Start is called before the first frame update
    void Start()
    {
        logic = GameObject.FindGameObjectWithTag("Logic").GetComponent<logicScript>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only colliders on layer 3 score; each entry into the trigger adds one point.
        if(collision.gameObject.layer == 3)
        {
            logic.addScore(1);
        }
    }
}
