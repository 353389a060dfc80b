using UnityEngine;

public class ObjectMoverPhysics : MonoBehaviour
{
    private float _minY;
    private float _maxY;
    private float _speed;
    private float _direction;
    private bool _isSetup;

    // Moves the object up and down between minY and maxY (world y), first towards startSign
    public void Setup(float minY, float maxY, float speed, float startSign)
    {
        _minY = minY;
        _maxY = maxY;
        _speed = speed;
        _direction = startSign < 0f ? -1f : 1f;
        _isSetup = true;
    }

    private void Update()
    {
        if (!_isSetup)
        {
            return;
        }

        Vector3 position = transform.position;
        position.y += _direction * _speed * Time.deltaTime;
        if (position.y >= _maxY)
        {
            position.y = _maxY;
            _direction = -1f;
        }
        else if (position.y <= _minY)
        {
            position.y = _minY;
            _direction = 1f;
        }

        transform.position = position;
    }
}
