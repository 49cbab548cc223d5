[novaformula]
// private formula: half the brightness plus ten, kept in 0..100
def infos_base
Name:ScaleBrightness
ReturnType:UShort
ReturnValueRoute:gamma/Scaled
Range:0,100
end
def params
bri:Route,gamma/Brightness
k:Const,2
end
def func
// the comparisons' '=' stay in the expressions
local half = IIF(k = 2, bri / k, 0)
RESULT = IIF(k = 2, half + 10, 0)
end
