[novaformula]
// private formula: brightness as a percentage of 255
def infos_base
Name:BrightnessLevel
ReturnType:UShort
ReturnValueRoute:gamma/Level
Range:0,100
end
def params
bri:Route,gamma/Brightness
end
def func
RESULT = bri * 100 / 255
end
