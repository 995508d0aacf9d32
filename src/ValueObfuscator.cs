using UnityEngine;

/// <summary>
/// Keeps an int in one of five slots chosen at random, with a checksum and modulus stored
/// alongside, so a value changed from outside fails validation.
/// </summary>
public class ValueObfuscator
{
	private int _coreVariable0;
	private int _coreVariable1;
	private int _coreVariable2;
	private int _coreVariable3;
	private int _coreVariable4;

	private int _valueCheckSum;
	private int _modulus;

	private int _variableChoice;//What variable will be used to hold an int value.

	public ValueObfuscator()
	{
		// Slot choice is 0 to 4, because the upper bound of the integer Range is exclusive.
		_variableChoice = UnityEngine.Random.Range(0,5);

		//At the start create a checksum for the int value.
		ForceVallidate();
	}

	public void ForceSetNewValue(UnityEngine.Random Rnd, int Value)
	{

		//Input a new value.
		SetValue(Value);

		//Create a new checksum to match the new value.
		ForceVallidate();
	}

	public void SaveObfiscator()
	{
		int value = GetValue();
		// The plain value is saved next to its checksum, so a stored copy can be checked against
		// it when loaded.
		PlayerPrefs.SetInt("v1",value);
		PlayerPrefs.SetInt("cs",_valueCheckSum);
		PlayerPrefs.SetInt("md",_modulus);
	}

	//Check if the int value has been modified by the user changing save location files. 
	public bool LoadObfiscatorValuesFromFile(UnityEngine.Random Rnd)
	{
		//This is the variable swap.
		//The variable used for the core value of this obfiscator script will be replaced by one chosen randomly each game session.
		//The other vairables are filled with some random values. 

		_variableChoice = Random.Range(0,5);
		// Only the chosen slot gets the loaded value; the other four get random filler from 0 to
		// 9999.
		int valuetoStore = 0;

		valuetoStore = PlayerPrefs.GetInt("v1");
		_valueCheckSum = PlayerPrefs.GetInt("cs");
		_modulus = PlayerPrefs.GetInt("md");

		for(int i = 0; i < 5;i++)
		{
			if(i == _variableChoice)
			{
				switch(_variableChoice)
				{
				case 0 : _coreVariable0 = valuetoStore;break;
				case 1 : _coreVariable1 = valuetoStore;break;
				case 2 : _coreVariable2 = valuetoStore;break;
				case 3 : _coreVariable3 = valuetoStore;break;
				case 4 : _coreVariable4 = valuetoStore;break;
				}
				continue;
			}

			else 
			{
			switch(i)
			{
			case 0 : _coreVariable0 = UnityEngine.Random.Range(0,10000);break;
			case 1 : _coreVariable1 = UnityEngine.Random.Range(0,10000);break;
			case 2 : _coreVariable2 = UnityEngine.Random.Range(0,10000);break;
			case 3 : _coreVariable3 = UnityEngine.Random.Range(0,10000);break;
			case 4 : _coreVariable4 = UnityEngine.Random.Range(0,10000);break;
			}
			}
		}

		//Return whether or not the value has been changed.
		return(CheckVallidationIsAcurate());


	}



	//Change the value and make sure the value has not been tampered with.
	public bool AddOrRemoveValue(int ValueToAdd)
	{


		//Check the value isnt in a dirty state.
		if(CheckVallidationIsAcurate() == true)
		{
			//If not , set a new value.
			SetValue(GetValue() + ValueToAdd);

			//Reset the mathematics to confirm to new values.
			ForceVallidate();

			//Success flag for feedback.
			return(true);
		}	

		return(false);
	}

	//Change the value and make sure the value has not been tampered with.
	public bool SetNewValue(int NewValue)
	{
		//Check the value isnt in a dirty state.
		if(CheckVallidationIsAcurate() == true)
		{
			//If not , set a new value.
			SetValue(NewValue);

			//Reset the mathematics to confirm to new values.
			ForceVallidate();

			//Success flag for feedback.
			return(true);
		}	
		return(false);
	}

	//Request the int value. Will return value even if hacked.
	public int GetUnvallidatedValue()
	{
		return(GetValue());
	}

	//Request the int value. Will return value only if the value has't been modified out of the scripts control.
	public int GetvallidateValue(ref bool VallidationSucceeded)
	{
		if(CheckVallidationIsAcurate())
		{
			VallidationSucceeded = true;
			return(GetValue());
		}

		VallidationSucceeded = false;
		return(0);
	}



	//Generic function to match the validation values to the int value.
	private void ForceVallidate()
	{
		//Get the value to be checked.
		int valuetocheck = GetValue();

		//Use seemingly predictable mathematics to confirm the value.
		//Use modulus calculation to match a difference in position in the math - to add more uncertainity to make pinpointing the wrong math as hard as possible.
		_valueCheckSum = ((valuetocheck+1)*3-1)*2;
		// Example: value 5 gives a checksum of ((6*3)-1)*2 = 34 and a modulus of 2.
		_modulus = valuetocheck %3;

	}

	//Given the mathematics of the variable choosen what value would that be. 
	//It is the inverse of the equation in ForceValidate. So as long as the maths to create the int value is the same as the checksum,
	//the values can be compared to let us know if the value has been changed externally.
	private int GetCheckSumToValue(ref int ExpectedModulus)
	{

		//Store the pseudo-value for what the veriable should be.
		int _pseudoValue = ((_valueCheckSum/2+1)/3)-1;


		//Checksum the checksum.
		ExpectedModulus = _pseudoValue%3;//To make the algorythm stronger use modulus to add a further check.

		//Return value.
		return(_pseudoValue);

	}

	//Given the check sum of the value, does the value match the checksum? 
	public bool CheckVallidationIsAcurate()
	{
		//Need to Grab the value to confirm the value is still the same.
		int valuetoCheck  = GetValue();

		//Grab the pseudovalue so that it can be checked with the values validation.
		int modulusToCheck = 0;
		int ChecksumOfValue = GetCheckSumToValue(ref modulusToCheck);

		//Check if the checksum has a match on the values found equations, and also check the modulus to triple check its consistent.
		//Both the value and the pseudo value must have the same math, because of how signature is created.
		if(ChecksumOfValue == valuetoCheck && modulusToCheck == _modulus)
		{
			//return the value is still valid.
			return (true);
		}

		else
		{
			//Return the value is does not fit the equation.
			return(false);
		}
	}

	//Use the lower of the stored value and the value derived from the checksum, then rebuild the validation from it.
	public void ResetValueToLowestFromCheckSum()
	{
		int valuetoCheck = GetValue();
		int correctModulus = 0;
		int valuesFromChecksum = GetCheckSumToValue(ref correctModulus);

		// After a mismatch, the smaller of the stored value and the value recovered from the
		// checksum is kept, so a tampered value can never go up.
		int lowestScore = valuetoCheck < valuesFromChecksum ? valuetoCheck : valuesFromChecksum;

		_modulus = correctModulus;

		SetValue(lowestScore);

		ForceVallidate();
	}

	//this function set the core variable containing the value, and is hidden in a pseudo randomised variable type, to make it harder for hackers to find.
	private void SetValue(int NewValue)
	{
		switch(_variableChoice)
		{
		case 0:_coreVariable0 = NewValue;break;
		case 1:_coreVariable1 = NewValue;break;
		case 2:_coreVariable2 = NewValue;break;
		case 3:_coreVariable3 = NewValue;break;
		// Any choice outside 0 to 3 writes to slot 4, which matches the 0 to 4 range GetValue
		// reads.
		default: _coreVariable4 = NewValue;break;
		}
	}
	private int GetValue()
	{
		int value = 0;
		switch(_variableChoice)
		{
		case 0:value = _coreVariable0; break;
		case 1:value = _coreVariable1; break;
		case 2:value = _coreVariable2; break;
		case 3:value = _coreVariable3; break;
		case 4:value = _coreVariable4; break;
		}
		return(value);
	}

}
